namespace TelreRex.Client.SDK;

public class CameraAudioSettingsChangeLogMessage : CameraLogMessage;
