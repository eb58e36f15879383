namespace TelreRex.Client.SDK;

public class UnknownUserSettingsChangedMessage : LogMessage;
