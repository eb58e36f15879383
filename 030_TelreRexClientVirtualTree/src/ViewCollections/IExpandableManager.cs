namespace TelreRex.Client.VirtualTree.ViewCollections;

/// <summary>
/// Expansion of a view's tree, through its expand manager.
/// </summary>
public interface IExpandableManager
{
    void ExpandAll();

    void CollapseAll();

    void ExpandBranch(IExpandable item);

    void CollapseBranch(IExpandable item);

    /// <summary>
    /// Expands the ancestors of the item, so that it is shown.
    /// </summary>
    void ExpandItem(IExpandable item);
}
