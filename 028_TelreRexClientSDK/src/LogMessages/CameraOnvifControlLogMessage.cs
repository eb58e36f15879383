namespace TelreRex.Client.SDK;

public class CameraOnvifControlLogMessage : CameraLogMessage;
