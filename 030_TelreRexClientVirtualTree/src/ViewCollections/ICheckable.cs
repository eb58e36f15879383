namespace TelreRex.Client.VirtualTree.ViewCollections;

public interface ICheckable
{
    bool IsChecked { get; set; }

    bool CanChecked { get; }
}
