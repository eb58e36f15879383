namespace TelreRex.Client.VirtualTree.ViewCollections;

/// <summary>
/// The selection of a view, whatever its item type.
/// </summary>
public interface ISelectorView
{
    event SelectedChangeHandler SelectedChanged;

    int SelectedCount { get; }

    void SelectAll();

    void DeselectAll();

    void Select(params object[] items);

    void Deselect(params object[] items);

    /// <summary>
    /// Changes up to the matching EndSelect are reported as one SelectedChanged.
    /// </summary>
    void BeginSelect(SelectionChangeSource source);

    void EndSelect();
}
