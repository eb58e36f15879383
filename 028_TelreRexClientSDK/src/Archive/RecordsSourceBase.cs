using TelreRex.Enterprise.Domain.Shared;
using TelreRex.UICommon.Collections;

namespace TelreRex.Client.SDK.Archive;

/// <summary>
/// The common part of a records source: its days (rebuilt by UpdateDays), its errors, snapshots that
/// come from the cache when it has them and from GetRecordsAsync otherwise, and the count of its
/// users (Capture and Release).
/// </summary>
public abstract class RecordsSourceBase<TErrors> : IChannelRecordsSource
    where TErrors : ErrorsHolderBase
{
    protected readonly ErrorsContainer _errorsContainer;
    private readonly AdvancedObservableCollection<DateTime> _days = new();
    private int _users;

    protected RecordsSourceBase(ErrorsContainer errorsContainer, TErrors errors)
    {
        _errorsContainer = errorsContainer ?? throw new ArgumentNullException(nameof(errorsContainer));
        Errors = errors ?? throw new ArgumentNullException(nameof(errors));
        Days = new StandartReadOnlyObservableCollection<DateTime>(_days);
    }

    protected TErrors Errors { get; }

    public virtual bool IsConnected => true;

    public IDiagnostic Diagnostic => _errorsContainer;

    public IReadOnlyObservableCollection<DateTime> Days { get; }

    public IStorageRecords GetRecordsObservable(TimeRange range) => CreateObservableCollection(range);

    public async Task<IReadOnlyList<RecordInterval>> GetRecordsSnapshotAsync(TimeRange range, CancellationToken cancellationToken)
    {
        if (TryGetRecordsSnapshot(range, out var records))
            return records;
        return await GetRecordsAsync(range, true, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// True when a record of the time's day covers the time.
    /// </summary>
    public async Task<bool> HasRecordsAtAsync(DateTime time, CancellationToken cancellationToken)
    {
        var records = await GetRecordsSnapshotAsync(TimeRange.AllDay(time), cancellationToken).ConfigureAwait(false);
        return records.Any(record => record.Begin <= time && time < record.End);
    }

    public int Capture() => Interlocked.Increment(ref _users);

    public int Release() => Interlocked.Decrement(ref _users);

    /// <summary>
    /// True while a caller that captured this source has not released it yet.
    /// </summary>
    protected bool IsInUse => Volatile.Read(ref _users) > 0;

    public virtual void Dispose()
    {
    }

    /// <summary>
    /// Days replaces its contents with the days of TryGetDaysListSnapshot, each day once and in
    /// order; nothing changes when there is no snapshot.
    /// </summary>
    protected void UpdateDays()
    {
        if (!TryGetDaysListSnapshot(out var days))
            return;
        var ordered = days.Select(day => day.Date).Distinct().OrderBy(day => day).ToList();
        lock (_days.SyncRoot)
        {
            if (_days.SequenceEqual(ordered))
                return;
            _days.Clear();
            _days.AddItems(ordered);
        }
    }

    protected abstract bool TryGetRecordsSnapshot(TimeRange range, out IReadOnlyList<RecordInterval> records);

    protected abstract bool TryGetDaysListSnapshot(out IReadOnlyList<DateTime> days);

    protected abstract Task<IReadOnlyList<RecordInterval>> GetRecordsAsync(TimeRange range, bool detailed, CancellationToken cancellationToken);

    protected abstract StorageRecordsBase CreateObservableCollection(TimeRange range);
}
