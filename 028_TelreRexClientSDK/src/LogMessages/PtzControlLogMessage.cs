namespace TelreRex.Client.SDK;

public class PtzControlLogMessage : CameraLogMessage;
