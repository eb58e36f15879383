using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace TelreRex.UICommon.Collections;

/// <summary>
/// An ObservableCollection that any thread may change: every change, and the events it raises,
/// happen under SyncRoot, which readers lock too. Several collections may share one SyncRoot.
/// </summary>
public class AdvancedObservableCollection<T> : ObservableCollection<T>, IReadOnlyObservableCollection<T>
{
    public AdvancedObservableCollection()
        : this((object?)null)
    {
    }

    public AdvancedObservableCollection(object? syncRoot)
    {
        SyncRoot = syncRoot ?? new object();
    }

    public AdvancedObservableCollection(IEnumerable<T>? items)
        : base(items ?? [])
    {
        SyncRoot = new object();
    }

    public object SyncRoot { get; }

    public void AddItems(IEnumerable<T> items)
    {
        lock (SyncRoot)
        {
            foreach (var item in items.ToArray())
                Add(item);
        }
    }

    public void RemoveItems(IEnumerable<T> items)
    {
        lock (SyncRoot)
        {
            foreach (var item in items.ToArray())
                Remove(item);
        }
    }

    /// <summary>
    /// Replaces the whole content and raises one Reset.
    /// </summary>
    public void SetItems(IEnumerable<T> items)
    {
        lock (SyncRoot)
        {
            CheckReentrancy();
            var newItems = items.ToArray();
            Items.Clear();
            foreach (var item in newItems)
                Items.Add(item);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    protected override void InsertItem(int index, T item)
    {
        lock (SyncRoot)
            base.InsertItem(index, item);
    }

    protected override void RemoveItem(int index)
    {
        lock (SyncRoot)
            base.RemoveItem(index);
    }

    protected override void SetItem(int index, T item)
    {
        lock (SyncRoot)
            base.SetItem(index, item);
    }

    protected override void MoveItem(int oldIndex, int newIndex)
    {
        lock (SyncRoot)
            base.MoveItem(oldIndex, newIndex);
    }

    protected override void ClearItems()
    {
        lock (SyncRoot)
            base.ClearItems();
    }
}
