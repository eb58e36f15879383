namespace TelreRex.Client.SDK;

public class RestartLogMessage : LogMessage;
