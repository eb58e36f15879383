namespace TelreRex.Client.VirtualTree.ViewCollections;

public interface IEditable
{
    bool CanEdit { get; }

    void BeginEdit();

    void EndEdit();

    void CancelEdit();
}
