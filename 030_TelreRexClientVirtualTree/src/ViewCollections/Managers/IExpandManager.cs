/*
 * Expand and collapse operations for IExpandable nodes: one item, everything under a root, or the
 * branch given by an item.
 */
using System.Linq.Expressions;

namespace TelreRex.Client.VirtualTree.ViewCollections.Managers
{
    public interface IExpandManager
    {
        void Collapse(IExpandable item);
        void Expand(IExpandable item);
        void ExpandAll(IExpandable root);
        void CollapseAll(IExpandable root);
        void ExpandBranch(IExpandable item);
        void CollapseBranch(IExpandable item);
    }
}
