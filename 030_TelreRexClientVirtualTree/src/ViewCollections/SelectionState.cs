namespace TelreRex.Client.VirtualTree.ViewCollections;

/// <summary>
/// The state that one selection change leaves a wrapper in.
/// </summary>
public enum SelectionState
{
    Deselected,
    Selected
}
