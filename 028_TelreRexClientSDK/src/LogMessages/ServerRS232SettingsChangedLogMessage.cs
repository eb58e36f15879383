namespace TelreRex.Client.SDK;

public class ServerRS232SettingsChangedLogMessage : LogMessage;
