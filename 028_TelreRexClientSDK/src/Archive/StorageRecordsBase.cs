using System.Collections.Specialized;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.UICommon.Collections;

namespace TelreRex.Client.SDK.Archive;

/// <summary>
/// The record intervals of a time range, which raises CollectionChanged when they change; dispose
/// it to stop following them.
/// </summary>
public abstract class StorageRecordsBase : IStorageRecords, IDisposable
{
    protected StorageRecordsBase(TimeRange range)
    {
        Range = range;
    }

    public TimeRange Range { get; }

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    public IReadOnlyList<ChecksContributor> Sources { get; } = [];

    public IReadOnlyObservableCollection<RecordChecksGroup> Groups { get; } = new AdvancedObservableCollection<RecordChecksGroup>();

    private readonly AdvancedObservableCollection<RecordInterval> _records = new();

    /// <summary>
    /// Read anew from GetSnapshot here and at each change.
    /// </summary>
    public ISortedReadOnlyObservableCollection<RecordInterval> Records
    {
        get
        {
            UpdateRecords();
            return new SortedReadOnlyObservableCollection<RecordInterval>(_records, _records.SyncRoot);
        }
    }

    /// <summary>
    /// The intervals as they are now.
    /// </summary>
    public abstract IReadOnlyList<RecordInterval> GetSnapshot();

    public virtual void Dispose()
    {
    }

    protected void OnRecordsChanged()
    {
        UpdateRecords();
        CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    private void UpdateRecords()
    {
        lock (_records.SyncRoot)
            _records.SetItems(GetSnapshot());
    }
}

/// <summary>
/// Intervals known once and for all.
/// </summary>
public sealed class StorageRecords(TimeRange range, IReadOnlyList<RecordInterval> records) : StorageRecordsBase(range)
{
    public override IReadOnlyList<RecordInterval> GetSnapshot() => records;
}

/// <summary>
/// The intervals of every source of a collection, merged; it follows the sources as they come and
/// go and as their records change.
/// </summary>
public sealed class SummarizedStorageRecords : StorageRecordsBase
{
    private readonly IReadOnlyObservableCollection<IRecordsSource> _sources;
    private readonly Dictionary<IRecordsSource, IStorageRecords> _records = new();

    public SummarizedStorageRecords(TimeRange range, IReadOnlyObservableCollection<IRecordsSource> sources)
        : base(range)
    {
        _sources = sources;
        lock (_sources.SyncRoot)
        {
            foreach (var source in _sources)
                Follow(source);
            _sources.CollectionChanged += OnSourcesChanged;
        }
    }

    public override IReadOnlyList<RecordInterval> GetSnapshot()
    {
        var result = new ArchiveRecordsCollection();
        lock (_records)
        {
            foreach (var records in _records.Values.OfType<StorageRecordsBase>())
            foreach (var record in records.GetSnapshot())
                result.AddInterval(record);
        }

        return result;
    }

    public override void Dispose()
    {
        _sources.CollectionChanged -= OnSourcesChanged;
        lock (_records)
        {
            foreach (var source in _records.Keys.ToList())
                Forget(source);
        }
    }

    private void OnSourcesChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        lock (_records)
        {
            var current = _sources.ToList();
            foreach (var gone in _records.Keys.Except(current).ToList())
                Forget(gone);
            foreach (var added in current.Except(_records.Keys).ToList())
                Follow(added);
        }

        OnRecordsChanged();
    }

    private void Follow(IRecordsSource source)
    {
        var records = source.GetRecordsObservable(Range);
        records.CollectionChanged += OnSourceRecordsChanged;
        lock (_records)
            _records[source] = records;
    }

    private void Forget(IRecordsSource source)
    {
        if (!_records.Remove(source, out var records))
            return;
        records.CollectionChanged -= OnSourceRecordsChanged;
        (records as IDisposable)?.Dispose();
    }

    private void OnSourceRecordsChanged(object? sender, NotifyCollectionChangedEventArgs e) => OnRecordsChanged();
}
