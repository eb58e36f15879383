namespace TelreRex.Client.SDK;

[Flags]
public enum SystemEventsFlags {
    SystemEvents = 1
}
