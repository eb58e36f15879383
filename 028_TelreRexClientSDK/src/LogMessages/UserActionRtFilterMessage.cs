namespace TelreRex.Client.SDK;

/// <summary>
/// The channels a user's live view asked for, each with its mode, and the server mode of the request.
/// </summary>
public class UserActionRtFilterMessage : UserActionLogMessage
{
    public RealtimeFilterServerMode ServerMode { get; set; }

    public IReadOnlyDictionary<Marker, RealtimeFilterChannelMode> Channels { get; set; }
}
