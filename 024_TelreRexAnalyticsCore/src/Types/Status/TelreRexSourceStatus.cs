namespace TelreRex.Analytics.Core.Types;

/// <summary>
/// A channel's video source: its decoding rates and, for a file, where it is.
/// </summary>
public sealed class TelreRexSourceStatus
{
    public TelreRexSourceStatistics SourceStatistics { get; set; }
    public FileVideoSourceStatistics FileVideoSourceStatistics { get; set; }
}
