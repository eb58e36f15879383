namespace TelreRex.Client.SDK;

public class OnvifCamerasConflictCreatorStartedLogMessage : LogMessage;
