namespace TelreRex.Client.SDK;

[Flags]
public enum SessionStatus : byte {
    None = 0,
    Running = 1,
    Processed = 2,
    WithMissing = 4,
    All = 8,
    // 050's names: the server filter takes All for any session, Processed for checked sessions;
    // still under control are the running sessions and those with missing persons.
    Any = All,
    HasControl = Running | WithMissing,
    Checked = Processed
}
