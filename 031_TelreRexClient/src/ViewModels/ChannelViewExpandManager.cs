/*
 * Expands or collapses a tree branch recursively, but stops at channel nodes, so a channel item
 * and everything under it keep their current state.
 */
using TelreRex.Client.VirtualTree.ViewCollections;
using TelreRex.Client.VirtualTree.ViewCollections.Managers;

namespace TelreRex.Client.ViewModels;

/// <inheritdoc />
public class ChannelViewExpandManager : DefaultExpandManager
{
    /// <inheritdoc />
    public override void ExpandBranch(IExpandable item)
    {
        if (item is IDecorator<object> decorator && decorator.Value is TreeChannelViewModel)
        {
            return;
        }

        foreach (IExpandable subItem in item)
        {
            ExpandBranch(subItem);
        }

        // Children are expanded before their parent; collapsing works the other way round and
        // closes the parent first.
        item.IsExpanded = true;
    }

    /// <inheritdoc />
    public override void CollapseBranch(IExpandable item)
    {
        if (item is IDecorator<object> decorator && decorator.Value is TreeChannelViewModel)
        {
            return;
        }

        item.IsExpanded = false;

        foreach (IExpandable subItem in item)
        {
            CollapseBranch(subItem);
        }
    }
}
