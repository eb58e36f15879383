namespace TelreRex.Client.SDK;

/// <summary>
/// A split of the layout changed (its proportion or its shape); the event goes up to the root,
/// Source is the split that changed.
/// </summary>
public class GridSplitChangedArgs(GridSplit source) : EventArgs
{
    public GridSplit Source { get; } = source;
}
