namespace TelreRex.Client.SDK;

/// <summary>
/// Byte-backed connection state, in the order the server goes through it.
/// </summary>
public enum ServerState : byte {
    Disconnected,
    Connecting,
    Connected,
    ChannelsLoaded
}
