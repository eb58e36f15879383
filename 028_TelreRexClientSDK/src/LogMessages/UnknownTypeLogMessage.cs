namespace TelreRex.Client.SDK;

/// <summary>
/// A log entry of a kind the client does not know.
/// </summary>
public class UnknownTypeLogMessage : LogMessage
{
    public string Content { get; set; }
}
