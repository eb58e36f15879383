namespace TelreRex.Client.SDK;

[Flags]
public enum SystemEventsFlags {
    None = 0,
    SystemEvents = 1,
    /// <summary>
    /// The server's log messages are written to the client's events log (the same bit as SystemEvents).
    /// </summary>
    LoggingSystemEventsAdd = SystemEvents,
    Error = 2,
    HideIPCamErrors = 4
}
