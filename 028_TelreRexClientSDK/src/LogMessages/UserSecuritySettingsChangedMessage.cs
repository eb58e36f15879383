namespace TelreRex.Client.SDK;

public class UserSecuritySettingsChangedMessage : UserSettingsLogMessage;
