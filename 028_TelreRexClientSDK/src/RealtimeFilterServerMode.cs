namespace TelreRex.Client.SDK;

[Flags]
public enum RealtimeFilterServerMode : byte {
    None = 0,
    Log = 1,
    UserAction = 2,
    UserMessage = 4
}
