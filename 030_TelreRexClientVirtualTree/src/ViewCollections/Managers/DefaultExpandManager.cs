namespace TelreRex.Client.VirtualTree.ViewCollections.Managers;

/// <summary>
/// Expands every node that can be expanded. A branch is expanded from its leaves up, so that the
/// view inserts the opened subtree once, when its top node opens; it is collapsed from its top
/// down.
/// </summary>
public class DefaultExpandManager : IExpandManager
{
    public virtual void Collapse(IExpandable item)
    {
        item.IsExpanded = false;
    }

    public virtual void Expand(IExpandable item)
    {
        if (item.CanExpanded)
        {
            item.IsExpanded = true;
        }
    }

    public virtual void ExpandAll(IExpandable root) => ExpandBranch(root);

    public virtual void CollapseAll(IExpandable root) => CollapseBranch(root);

    public virtual void ExpandBranch(IExpandable item)
    {
        foreach (IExpandable child in item)
        {
            ExpandBranch(child);
        }

        Expand(item);
    }

    public virtual void CollapseBranch(IExpandable item)
    {
        Collapse(item);

        foreach (IExpandable child in item)
        {
            CollapseBranch(child);
        }
    }
}
