namespace TelreRex.Client.SDK;

/// <summary>
/// A change of a user's settings on the server.
/// </summary>
public abstract class UserSettingsLogMessage : LogMessage
{
    public string UserName { get; set; }
}
