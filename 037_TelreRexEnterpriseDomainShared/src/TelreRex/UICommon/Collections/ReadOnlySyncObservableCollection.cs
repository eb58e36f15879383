using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace TelreRex.UICommon.Collections;

/// <summary>
/// Read-only view of a list, handed out with the lock that its writers hold (SyncRoot). A view
/// bound in WPF is registered with that lock by its user (BindingOperations).
/// </summary>
public class ReadOnlySyncObservableCollection<T> : ReadOnlyObservableCollection<T>, IReadOnlyObservableCollection<T>
{
    public ReadOnlySyncObservableCollection(ObservableCollection<T> list, object syncRoot)
        : base(list)
    {
        SyncRoot = syncRoot ?? throw new ArgumentNullException(nameof(syncRoot));
    }

    public object SyncRoot { get; }

    public new event NotifyCollectionChangedEventHandler? CollectionChanged
    {
        add => base.CollectionChanged += value;
        remove => base.CollectionChanged -= value;
    }
}
