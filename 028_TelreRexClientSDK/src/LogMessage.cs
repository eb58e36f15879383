namespace TelreRex.Client.SDK;

/// <summary>
/// An entry of a server's log, as the client shows it: when it happened (Timestamp), where (Source,
/// the server's marker), who did it (SenderName, from SenderAddress) and whether a server or a user
/// made it (Type).
/// </summary>
public abstract class LogMessage : IServerEvent
{
    public DateTime Timestamp { get; set; }

    public Marker Source { get; set; }

    public string SenderAddress { get; set; }

    public string SenderName { get; set; }

    public TypeOfEventMessage Type { get; set; }
}

/// <summary>
/// A log entry about one camera; its Source is the camera's marker.
/// </summary>
public abstract class CameraLogMessage : LogMessage;
