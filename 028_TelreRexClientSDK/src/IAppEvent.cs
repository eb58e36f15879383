namespace TelreRex.Client.SDK;

/// <summary>
/// An application event. It carries its own timestamp, severity and source Marker.
/// </summary>
public interface IAppEvent
{
    DateTime TimeStamp { get; }
    Marker Source { get; }
    string Message { get; }
    AppEventSeverity Severity { get; }
}
