namespace TelreRex.Client.SDK;

public class CameraSettingsChangeLogMessage : CameraLogMessage;
