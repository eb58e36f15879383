namespace TelreRex.Client.SDK;

/// <summary>
/// Byte-backed connection state, in the order the server goes through it.
/// </summary>
public enum ServerState : byte {
    Disconnected,
    Connecting,
    Connected,
    /// <summary>
    /// Switched off by the user; no connection is tried.
    /// </summary>
    Disabled,
    // The names other parts of the client give the same states.
    Offline = Disconnected,
    NotConnected = Disconnected,
    Idle = Disconnected,
    Online = Connected
}
