namespace TelreRex.Client.VirtualTree.ViewCollections;

/// <summary>
/// An item that may refuse selection.
/// </summary>
public interface ICanSelectable
{
    bool CanSelected { get; }
}
