namespace TelreRex.Client.SDK;

/// <summary>
/// Severity of an application event, lowest first, so the highest of several is their maximum.
/// </summary>
public enum AppEventSeverity
{
    Event,
    Unknown,
    Debug,
    Info,
    Information = Info,
    Warning,
    Error
}
