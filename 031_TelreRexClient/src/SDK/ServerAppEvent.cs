namespace TelreRex.Client.SDK;

/// <summary>
/// An event of a server (or of the client about a server) in the events log.
/// </summary>
public class ServerAppEvent(DateTime timeStamp, Marker source, string message, AppEventSeverity severity) : IAppEvent
{
    public DateTime TimeStamp { get; } = timeStamp;

    public Marker Source { get; } = source;

    public string Message { get; } = message;

    public AppEventSeverity Severity { get; } = severity;
}
