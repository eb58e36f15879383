namespace TelreRex.Client.SDK;

public class ServerAccessSettingsChangedLogMessage : LogMessage;
