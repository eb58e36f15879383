using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace TelreRex.UICommon.Collections;

/// <summary>
/// The items of several lists, one after the other in the order the lists are given, kept up to
/// date as those lists change. Each change of a source rebuilds the content with one Reset.
/// </summary>
public class AggregatingObservableCollection<T> : ObservableCollection<T>, IReadOnlyObservableCollection<T>, IDisposable
{
    private readonly IEnumerable<T>[] _sources;

    public AggregatingObservableCollection(params IEnumerable<T>[] sources)
    {
        _sources = sources ?? throw new ArgumentNullException(nameof(sources));
        foreach (var source in _sources.OfType<INotifyCollectionChanged>())
            source.CollectionChanged += OnSourceCollectionChanged;
        Rebuild();
    }

    public object SyncRoot { get; } = new();

    public void Dispose()
    {
        foreach (var source in _sources.OfType<INotifyCollectionChanged>())
            source.CollectionChanged -= OnSourceCollectionChanged;
    }

    private void OnSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e) => Rebuild();

    private void Rebuild()
    {
        lock (SyncRoot)
        {
            Items.Clear();
            foreach (var item in _sources.SelectMany(source => source))
                Items.Add(item);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
