namespace TelreRex.Client.SDK;

/// <summary>
/// The camera did not answer in Timeout seconds.
/// </summary>
public class TimeoutIPCamErrorLogMessage : IPCamErrorLogMessage
{
    public int? Timeout { get; set; }
}
