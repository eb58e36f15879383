namespace TelreRex.Client.SDK;

/// <summary>
/// A server log entry of a kind that the client does not tell apart; Content says what it was.
/// </summary>
public class UnknownTypeLogMessage : LogMessage
{
    public string Content { get; set; }
}
