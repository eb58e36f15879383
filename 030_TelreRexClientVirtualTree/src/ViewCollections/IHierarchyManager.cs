namespace TelreRex.Client.VirtualTree.ViewCollections;

public interface IHierarchyManager
{
    /// <summary>
    /// The ancestors of the element, nearest first.
    /// </summary>
    IEnumerable<IHierarchyElement> GetParentList(IHierarchyElement searchElement);
}
