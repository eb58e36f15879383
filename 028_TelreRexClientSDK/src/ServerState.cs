namespace TelreRex.Client.SDK;

/// <summary>
/// Byte-backed connection state, in the order the server goes through it.
/// </summary>
public enum ServerState : byte {
    Disconnected,
    Connecting,
    Connected,
    ChannelsLoaded,
    IncorrectRole,
    Disabled,
    // The client's view models (031) name the two ends of the connection this way too.
    Offline = Disconnected,
    Online = Connected,
    // The condition providers (031) wait for an analytics server that has loaded its channels.
    Running = ChannelsLoaded,
    Stopped = Disconnected,
    // 049's placeholder servers of pins show as connecting.
    StartingUp = Connecting
}
