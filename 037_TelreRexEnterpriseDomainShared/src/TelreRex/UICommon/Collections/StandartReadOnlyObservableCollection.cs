namespace TelreRex.UICommon.Collections;

/// <summary>
/// Read-only view of an AdvancedObservableCollection, sharing its SyncRoot.
/// </summary>
public class StandartReadOnlyObservableCollection<T> : ReadOnlySyncObservableCollection<T>
{
    public StandartReadOnlyObservableCollection(AdvancedObservableCollection<T> list)
        : base(list, list.SyncRoot)
    {
    }
}
