namespace TelreRex.Client.SDK;

[Flags]
public enum PlayerMiscMask {
    None = 0,
    UserMessage = 1 << 0,
    UserAction = 1 << 1,
    Log = UserMessage | UserAction
}
