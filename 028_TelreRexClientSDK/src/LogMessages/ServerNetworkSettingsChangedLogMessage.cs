namespace TelreRex.Client.SDK;

public class ServerNetworkSettingsChangedLogMessage : LogMessage;
