namespace TelreRex.Client.SDK;

public class CameraDisabledLogMessage : CameraLogMessage;
