namespace TelreRex.Client.VirtualTree.ViewCollections;

/// <summary>
/// An item with a selection state of its own, which the views read and write through.
/// </summary>
public interface ISelectable : ICanSelectable
{
    bool IsSelected { get; set; }
}
