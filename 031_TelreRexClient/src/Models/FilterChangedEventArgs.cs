using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// A change of one server's notification flags: OldFlags before, NewFlags after (for Add, the flags
/// added; for Remove, OldFlags are the flags removed).
/// </summary>
public class FilterChangedEventArgs : EventArgs
{
    public FilterChangedAction Action { get; init; }

    public Marker Marker { get; init; }

    public SystemEventsFlags OldFlags { get; init; }

    public SystemEventsFlags NewFlags { get; init; }
}
