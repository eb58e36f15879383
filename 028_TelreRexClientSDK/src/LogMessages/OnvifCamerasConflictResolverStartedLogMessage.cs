namespace TelreRex.Client.SDK;

public class OnvifCamerasConflictResolverStartedLogMessage : LogMessage;
