namespace TelreRex.Client.VirtualTree.ViewCollections;

/// <summary>
/// One wrapper selected or deselected within a batch of selection changes.
/// </summary>
public readonly record struct SelectionChange<T>(ISelectableDecorator<T> Value, SelectionState State);
