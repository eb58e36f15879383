namespace TelreRex.Client.SDK;

[Flags]
public enum SessionStatus : byte {
    None = 0,
    Running = 1,
    Processed = 2,
    WithMissing = 4,
    All = 8,
    // 050's names: the server filter takes All for any session, Processed for checked sessions
    // and WithMissing for sessions whose missing persons are still under control.
    Any = All,
    HasControl = WithMissing,
    Checked = Processed
}
