namespace TelreRex.Client.SDK;

public class SignalRestoreLogMessage : CameraLogMessage;
