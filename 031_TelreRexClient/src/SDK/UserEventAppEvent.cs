namespace TelreRex.Client.SDK;

/// <summary>
/// A user's action in the events log: what was done (Message, on Source), on which server, and by
/// whom from where.
/// </summary>
public class UserEventAppEvent : IAppEvent
{
    public UserEventAppEvent(DateTime timeStamp, Marker source, string message, AppEventSeverity severity,
        Marker serverMarker, string serverName, string senderName, string senderAddress)
    {
        TimeStamp = timeStamp;
        Source = source;
        Message = message;
        Severity = severity;
        ServerMarker = serverMarker;
        ServerName = serverName;
        SenderName = senderName;
        SenderAddress = senderAddress;
    }

    /// <summary>
    /// An event the client logs for its own user: the server is the source, sender unknown.
    /// </summary>
    public UserEventAppEvent(DateTime timeStamp, Marker source, string message, AppEventSeverity severity)
        : this(timeStamp, source, message, severity, source, string.Empty, string.Empty, string.Empty)
    {
    }

    public DateTime TimeStamp { get; }

    public Marker Source { get; }

    public string Message { get; }

    public AppEventSeverity Severity { get; }

    public Marker ServerMarker { get; }

    public string ServerName { get; }

    public string SenderName { get; }

    public string SenderAddress { get; }
}
