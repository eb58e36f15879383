namespace TelreRex.Client.SDK;

/// <summary>
/// Kind of filter change: either an addition or a removal.
/// </summary>
public enum FilterChangedAction
{
    Add,
    Remove,
}
