namespace TelreRex.Client.SDK;

public class ServerStartedLogMessage : LogMessage;
