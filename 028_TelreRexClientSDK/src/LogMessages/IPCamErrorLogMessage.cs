using TelreRex;

namespace TelreRex.Client.SDK;

/// <summary>
/// An error of an IP camera: the address and port of the camera and the stream it happened on.
/// </summary>
public abstract class IPCamErrorLogMessage : CameraLogMessage
{
    public string IpAddress { get; set; }

    public int? Port { get; set; }

    public CamStream CamStream { get; set; }
}
