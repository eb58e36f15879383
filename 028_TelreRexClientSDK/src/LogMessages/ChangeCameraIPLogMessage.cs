namespace TelreRex.Client.SDK;

/// <summary>
/// The server moved a camera from one address to another.
/// </summary>
public class ChangeCameraIPLogMessage : LogMessage
{
    public string SourceIp { get; set; }

    public int Port { get; set; }

    public string DestIp { get; set; }
}
