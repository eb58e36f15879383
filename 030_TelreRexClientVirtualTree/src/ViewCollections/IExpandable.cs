using System.Collections;

namespace TelreRex.Client.VirtualTree.ViewCollections;

/// <summary>
/// A tree node that can be expanded; enumerating it gives its children.
/// </summary>
public interface IExpandable : IHierarchyElement, IEnumerable
{
    bool IsExpanded { get; set; }

    bool CanExpanded { get; }

    int Count { get; }
}
