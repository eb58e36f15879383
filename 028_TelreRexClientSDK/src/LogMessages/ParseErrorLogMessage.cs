namespace TelreRex.Client.SDK;

/// <summary>
/// A log entry the server wrote in a shape that could not be read.
/// </summary>
public class ParseErrorLogMessage : LogMessage
{
    public string Content { get; set; }
}
