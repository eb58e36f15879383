namespace TelreRex.Client.SDK;

public class ServerTimezonesSettingsChangedLogMessage : LogMessage;
