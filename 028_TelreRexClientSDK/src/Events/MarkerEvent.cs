namespace TelreRex.Client.SDK.Events;

/// <summary>
/// An event of a marked source (camera, pin, server): Source is where it happened, OriginalSource
/// the server that reported it.
/// </summary>
public abstract class MarkerEvent : IServerEvent
{
    protected MarkerEvent(Marker source, Marker originalSource)
    {
        Source = source;
        OriginalSource = originalSource;
    }

    public Marker Source { get; }

    public Marker OriginalSource { get; }

    public DateTime Timestamp { get; set; }
}
