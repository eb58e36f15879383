namespace TelreRex.Client.VirtualTree.ViewCollections;

/// <summary>
/// A wrapper that is a node of the view's tree.
/// </summary>
public interface IExpandableDecorator<out T> : IValueDecorator<T>, IExpandable
{
}
