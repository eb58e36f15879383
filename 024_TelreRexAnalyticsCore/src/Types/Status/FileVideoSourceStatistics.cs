namespace TelreRex.Analytics.Core.Types;

/// <summary>
/// Where a file source is in its file.
/// </summary>
public sealed class FileVideoSourceStatistics
{
    public TimeSpan Duration { get; set; }
    public TimeSpan Position { get; set; }
    public bool IsEnded { get; set; }
}
