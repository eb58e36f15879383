namespace TelreRex.Client.SDK;

public class DisconnectIpCameraLogMessage : CameraLogMessage;
