namespace TelreRex.Client.SDK;

[Flags]
public enum SessionStatus : byte {
    None = 0,
    Running = 1,
    Processed = 2,
    WithMissing = 4,
    All = 8
}
