// Stands in for Catel's Catel.Collections.FastObservableCollection<T>: an observable collection that
// adds, inserts and removes many items with one Reset notification.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Catel.Collections;

public class FastObservableCollection<T> : ObservableCollection<T>
{
    private int _suspended;
    private bool _changedWhileSuspended;

    public FastObservableCollection()
    {
    }

    public FastObservableCollection(IEnumerable<T> collection)
        : base(collection)
    {
    }

    /// <summary>
    /// No change is raised until the token is disposed; then one Reset is raised if anything changed.
    /// </summary>
    public IDisposable SuspendChangeNotifications()
    {
        _suspended++;
        return new DisposableToken(this, _ => { }, _ =>
        {
            if (--_suspended == 0 && _changedWhileSuspended)
            {
                _changedWhileSuspended = false;
                base.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
                base.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        });
    }

    public void AddItems(IEnumerable<T> collection, SuspensionMode mode = SuspensionMode.Adding)
    {
        using (SuspendChangeNotifications())
        {
            foreach (var item in collection)
            {
                Add(item);
            }
        }
    }

    public void InsertItems(IEnumerable<T> collection, int index)
    {
        using (SuspendChangeNotifications())
        {
            foreach (var item in collection)
            {
                Insert(index++, item);
            }
        }
    }

    public void RemoveItems(IEnumerable<T> collection)
    {
        using (SuspendChangeNotifications())
        {
            foreach (var item in collection)
            {
                Remove(item);
            }
        }
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        if (_suspended > 0)
        {
            _changedWhileSuspended = true;
            return;
        }

        base.OnCollectionChanged(e);
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        if (_suspended == 0)
        {
            base.OnPropertyChanged(e);
        }
    }
}
