namespace TelreRex.Client.SDK;

/// <summary>
/// A connection was refused: from which host, as which user.
/// </summary>
public class AccessDeniedLogMessage : LogMessage
{
    public string Host { get; set; }

    public string UserName { get; set; }
}
