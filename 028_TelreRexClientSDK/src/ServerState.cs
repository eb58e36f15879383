namespace TelreRex.Client.SDK;

/// <summary>
/// Byte-backed connection state, in the order the server goes through it.
/// </summary>
public enum ServerState : byte {
    Disconnected,
    Connecting,
    Connected,
    ChannelsLoaded,
    // The client's view models (031) name the two ends of the connection this way too.
    Offline = Disconnected,
    Online = Connected
}
