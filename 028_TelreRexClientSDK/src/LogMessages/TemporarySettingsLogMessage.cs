namespace TelreRex.Client.SDK;

/// <summary>
/// A log entry made while temporary settings applied; LogMessage is the entry itself.
/// </summary>
public class TemporarySettingsLogMessage : LogMessage
{
    public LogMessage LogMessage { get; set; }
}
