namespace TelreRex.Client.VirtualTree.ViewCollections;

/// <summary>
/// Selection of whole branches of a tree view.
/// </summary>
public interface IHierarchySelectionManager<out T> : ISelectorView<T>
{
    void SelectBranch(ISelectable item);

    void DeselectBranch(ISelectable item);
}
