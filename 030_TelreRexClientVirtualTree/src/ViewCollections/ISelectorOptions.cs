namespace TelreRex.Client.VirtualTree.ViewCollections;

public interface ISelectorOptions
{
    SelectorMode SelectionMode { get; set; }
}
