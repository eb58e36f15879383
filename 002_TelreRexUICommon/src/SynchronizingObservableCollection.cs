/*
 * An observable collection that mirrors changes to its own contents into a separate target
 * collection, kept index for index. Added source items go through the factory to build target
 * items. Target items are passed to the optional delete callback before they are removed. Elements
 * given as startElements fill the base list before the handler is attached, so they create nothing
 * in the target.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;


namespace TelreRex.UICommon;

public class SynchronizingObservableCollection<T, TTarget> : ObservableCollection<T> 
{
    private readonly ObservableCollection<TTarget> _target;
    private readonly Func<T, TTarget> _targetFactory;
    private readonly Action<TTarget>? _deleteTargetAction;

    public SynchronizingObservableCollection(ObservableCollection<TTarget> synchronizedTarget, Func<T, TTarget> targetFactory, Action<TTarget> targetDeleted)
        : this(synchronizedTarget, targetFactory, Array.Empty<T>(), targetDeleted)
    {
    }
    
    public SynchronizingObservableCollection(ObservableCollection<TTarget> synchronizedTarget, Func<T, TTarget> targetFactory, IEnumerable<T> startElements, Action<TTarget>? targetDeleted)
    : base(startElements) 
    {
        _target = synchronizedTarget ?? throw new ArgumentNullException(nameof(synchronizedTarget));
        _targetFactory = targetFactory ?? throw new ArgumentNullException(nameof(targetFactory));
        _deleteTargetAction = targetDeleted;
        CollectionChanged += OnSourceCollectionChanged;
    }

    private TTarget CreateElement(T sourceElement)
    {
        return _targetFactory(sourceElement);
    }

    private void DeleteElement(TTarget element)
    {
        _deleteTargetAction?.Invoke(element);
    }
    
    private void OnSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
            {
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    // Target positions follow source positions: adding two items at index 3
                    // inserts their targets at 3 and 4.
                    _target.Insert(e.NewStartingIndex + i, CreateElement((T) e.NewItems[i]));
                }
            
                break;
            }
            case NotifyCollectionChangedAction.Remove:
            {
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    // Each pass reads and removes the same index because the remaining items shift
                    // down. Removing two items at 3 takes target[3], then the former target[4].
                    TTarget toRemove = _target[e.OldStartingIndex];
                    DeleteElement(toRemove);
                    _target.RemoveAt(e.OldStartingIndex);
                }

                break;
            }
            case NotifyCollectionChangedAction.Move:
            {
                // A single moved item uses the target's own Move, which keeps the same target
                // instance.
                if (e.OldItems.Count == 1)
                {
                    _target.Move(e.OldStartingIndex, e.NewStartingIndex);
                }
                else
                {
                    // Moves of several items first copy the affected target items, then take them
                    // out of their old range, then insert them in order starting at the new index.
                    List<TTarget> itemsToMove = _target
                        .Skip(e.OldStartingIndex)
                        .Take(e.OldItems.Count)
                        .ToList();

                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        TTarget toRemove = _target[e.OldStartingIndex];
                        DeleteElement(toRemove);
                        _target.RemoveAt(e.OldStartingIndex);
                    }

                    for (int i = 0; i < itemsToMove.Count; i++)
                    {
                        _target.Insert(e.NewStartingIndex + i, itemsToMove[i]);
                    }
                }

                break;
            }
            case NotifyCollectionChangedAction.Replace:
            {
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    TTarget toRemove = _target[e.OldStartingIndex];
                    DeleteElement(toRemove);
                    _target.RemoveAt(e.OldStartingIndex);
                }

                // Replace is handled as removing the old range and then adding the new items at
                // the same start index.
                goto case NotifyCollectionChangedAction.Add;
            }
            case NotifyCollectionChangedAction.Reset:
                // Every target item is handed to the delete callback before the target is emptied.
                // Targets are rebuilt only when the event carries NewItems.
                foreach (TTarget element in _target)
                {
                    DeleteElement(element);
                }

                _target.Clear();

                if (e.NewItems != null)
                {
                    foreach (T element in e.NewItems)
                    {
                        _target.Add(CreateElement(element));
                    }    
                }
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
