namespace TelreRex.Client.SDK;

/// <summary>
/// A PTZ command of the camera failed.
/// </summary>
public class PtzOperationIPCamErrorLogMessage : IPCamErrorLogMessage
{
    public string Content { get; set; }

    public int? ErrorCode { get; set; }
}
