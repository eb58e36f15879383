namespace TelreRex.Client.SDK;

public class OnvifCamerasMasterStartedLogMessage : LogMessage;
