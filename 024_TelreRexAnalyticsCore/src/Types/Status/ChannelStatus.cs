namespace TelreRex.Analytics.Core.Types;

/// <summary>
/// One channel's pipeline: its source, its processors, its last error and the health found from them.
/// </summary>
public sealed class ChannelStatus
{
    public int AnalyticsChannelID { get; set; }
    public string AnalyticsChannelName { get; set; }
    public TelreRexSourceStatus Source { get; set; }
    public ProcessorStatus[] Processors { get; set; }
    public string LastError { get; set; } = string.Empty;
    public WorkingStatusInfo WorkingStatusInfo { get; set; }
}
