namespace TelreRex.Client.SDK;

public class SignalLostLogMessage : CameraLogMessage;
