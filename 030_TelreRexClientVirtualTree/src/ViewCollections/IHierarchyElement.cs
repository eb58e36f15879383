namespace TelreRex.Client.VirtualTree.ViewCollections;

/// <summary>
/// A node of a tree; the root has no parent.
/// </summary>
public interface IHierarchyElement
{
    IHierarchyElement? Parent { get; }
}
