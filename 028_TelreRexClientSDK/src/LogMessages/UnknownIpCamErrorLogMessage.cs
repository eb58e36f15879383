namespace TelreRex.Client.SDK;

/// <summary>
/// Another error of the camera, as the server describes it.
/// </summary>
public class UnknownIpCamErrorLogMessage : IPCamErrorLogMessage
{
    public string Description { get; set; }
}
