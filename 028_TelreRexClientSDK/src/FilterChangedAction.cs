namespace TelreRex.Client.SDK;

/// <summary>
/// Kind of filter change: either an addition or a removal.
/// </summary>
public enum FilterChangedAction
{
    Add,
    Remove,
    /// <summary>
    /// Flags were added to a server's filter (the same value as Add).
    /// </summary>
    FlagChanged = Add,
    Removed = Remove,
}
