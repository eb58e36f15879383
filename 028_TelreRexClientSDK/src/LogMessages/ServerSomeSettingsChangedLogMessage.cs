namespace TelreRex.Client.SDK;

public class ServerSomeSettingsChangedLogMessage : LogMessage;
