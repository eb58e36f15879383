namespace TelreRex.Client.SDK;

[Flags]
public enum PlayerMiscMask {
    None = 0,
    UserMessage = 1 << 0,
    UserAction = 1 << 1,
    Log = UserMessage | UserAction,
    // The server events that a player searched for (motion, camera connected or disconnected).
    Motion = 1 << 2,
    Connected = 1 << 3,
    Disconnected = 1 << 4
}
