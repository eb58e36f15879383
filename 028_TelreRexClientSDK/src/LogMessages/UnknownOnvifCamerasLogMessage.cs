namespace TelreRex.Client.SDK;

/// <summary>
/// An ONVIF command of the server that the client does not know.
/// </summary>
public class UnknownOnvifCamerasLogMessage : LogMessage
{
    public string Command { get; set; }

    public string Arguments { get; set; }
}
