namespace TelreRex.Client.SDK;

/// <summary>
/// Whether a panel is split, and in which direction.
/// </summary>
public enum SplitState {
    Unsplit,
    HorizontalSplit,
    VerticalSplit,
    /// <summary>
    /// A pane that holds a widget: not split (the name the workspace editor uses).
    /// </summary>
    Empty = Unsplit
}
