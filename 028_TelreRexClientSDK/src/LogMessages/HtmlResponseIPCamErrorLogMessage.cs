namespace TelreRex.Client.SDK;

/// <summary>
/// The camera answered with an HTTP error.
/// </summary>
public class HtmlResponseIPCamErrorLogMessage : IPCamErrorLogMessage
{
    public int? ErrorCode { get; set; }
}
