using System.Collections.Specialized;
using System.ComponentModel;

namespace TelreRex.UICommon.Collections;

/// <summary>
/// A list that others change and this reader only watches. Readers lock SyncRoot while they read,
/// and writers hold it while they change the list and raise its events.
/// </summary>
public interface IReadOnlyObservableCollection<out T> : IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
{
    object SyncRoot { get; }
}
