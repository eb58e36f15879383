// Stands in for Catel's Catel.Data.ChangeNotificationWrapper: forwards the changes of a collection and
// the property changes of its items, following items as they come and go, or the property changes
// of a single object.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Catel.Data;

public class ChangeNotificationWrapper
{
    private readonly INotifyCollectionChanged _collection;
    private readonly INotifyPropertyChanged _object;
    private readonly HashSet<INotifyPropertyChanged> _items = new();

    public ChangeNotificationWrapper(object value)
    {
        _collection = value as INotifyCollectionChanged;
        if (_collection != null)
        {
            _collection.CollectionChanged += OnCollectionChanged;
        }

        if (value is IEnumerable items)
        {
            Subscribe(items);
        }
        else if (value is INotifyPropertyChanged notifying)
        {
            _object = notifying;
            _object.PropertyChanged += OnObjectPropertyChanged;
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    public event PropertyChangedEventHandler CollectionItemPropertyChanged;

    public void UnsubscribeFromAllEvents()
    {
        if (_object != null)
        {
            _object.PropertyChanged -= OnObjectPropertyChanged;
        }

        if (_collection != null)
        {
            _collection.CollectionChanged -= OnCollectionChanged;
        }

        foreach (var item in _items)
        {
            item.PropertyChanged -= OnItemPropertyChanged;
        }

        _items.Clear();
    }

    private void OnObjectPropertyChanged(object sender, PropertyChangedEventArgs e) => PropertyChanged?.Invoke(sender, e);

    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            foreach (var item in _items.ToArray())
            {
                item.PropertyChanged -= OnItemPropertyChanged;
            }

            _items.Clear();
            Subscribe((IEnumerable)sender);
        }
        else
        {
            foreach (var item in e.OldItems?.OfType<INotifyPropertyChanged>() ?? [])
            {
                if (_items.Remove(item))
                {
                    item.PropertyChanged -= OnItemPropertyChanged;
                }
            }

            Subscribe(e.NewItems);
        }

        CollectionChanged?.Invoke(sender, e);
    }

    private void Subscribe(IEnumerable items)
    {
        foreach (var item in items?.OfType<INotifyPropertyChanged>() ?? [])
        {
            if (_items.Add(item))
            {
                item.PropertyChanged += OnItemPropertyChanged;
            }
        }
    }

    private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e) => CollectionItemPropertyChanged?.Invoke(sender, e);
}
