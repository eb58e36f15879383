namespace TelreRex.Client.SDK;

public class CameraEnabledLogMessage : CameraLogMessage;
