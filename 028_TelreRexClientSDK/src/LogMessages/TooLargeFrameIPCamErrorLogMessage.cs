namespace TelreRex.Client.SDK;

/// <summary>
/// A frame of the camera was larger than the server takes.
/// </summary>
public class TooLargeFrameIPCamErrorLogMessage : IPCamErrorLogMessage
{
    public int? FrameSize { get; set; }
}
