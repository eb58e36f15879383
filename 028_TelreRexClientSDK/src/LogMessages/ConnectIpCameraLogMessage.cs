namespace TelreRex.Client.SDK;

public class ConnectIpCameraLogMessage : CameraLogMessage;
