namespace TelreRex.Client.SDK;

public class UserSettingsChangedMessage : UserSettingsLogMessage;
