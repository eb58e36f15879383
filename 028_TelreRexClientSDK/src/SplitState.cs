namespace TelreRex.Client.SDK;

/// <summary>
/// Whether a panel is split, and in which direction.
/// </summary>
public enum SplitState {
    Unsplit,
    HorizontalSplit,
    VerticalSplit
}
