using System.Collections.Specialized;
using TelreRex.Archive;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Archive;
using TimeRange = TelreRex.Enterprise.Domain.Shared.TimeRange;

namespace TelreRex.IntegrationV1;

/// <summary>
/// The records of a server's archive as the client reads them: its days follow the archive's,
/// its observable records follow the archive's changes, and a detailed snapshot that the archive
/// does not hold yet is asked for in the background.
/// </summary>
public abstract class V1RecordsSourceBase : RecordsSourceBase<RecordsSourceErrors>
{
	private readonly HashSet<DateTime> _days = new();
	private readonly HashSet<TimeRange> _deferredRequests = new();
	private readonly CancellationTokenSource _lifetime = new();
	private bool _hasDays;

	protected IArchiveRecords Records { get; }

	protected ExceptionsTranslator ExceptionsTranslator { get; }

	protected V1RecordsSourceBase(IArchiveRecords recordsMap, Marker marker, ErrorsContainer errorsContainer)
		: base(errorsContainer, new RecordsSourceErrors(errorsContainer))
	{
		Records = recordsMap ?? throw new ArgumentNullException(nameof(recordsMap));
		ExceptionsTranslator = new ExceptionsTranslator(marker);
		Records.DaysChanged += Records_DaysChanged;
	}

	public override void Dispose()
	{
		Records.DaysChanged -= Records_DaysChanged;
		_lifetime.Cancel();
		base.Dispose();
	}

	protected abstract bool TryGetRecordsSnapshot(TimeRange range, bool detailed, out IReadOnlyList<RecordInterval> records);

	protected override bool TryGetRecordsSnapshot(TimeRange range, out IReadOnlyList<RecordInterval> records) =>
		TryGetRecordsSnapshot(range, true, out records);

	protected override bool TryGetDaysListSnapshot(out IReadOnlyList<DateTime> days)
	{
		lock (_days)
		{
			days = _days.ToList();
			return _hasDays;
		}
	}

	protected override StorageRecordsBase CreateObservableCollection(TimeRange range) => new ArchiveStorageRecords(this, range);

	protected static RecordsDetalization ToDetalization(bool detailed) =>
		detailed ? RecordsDetalization.TimeIntervals : RecordsDetalization.DaysList;

	/// <summary>
	/// The archive's kinds of content are the client's, but for its mark of backup records.
	/// </summary>
	protected static RecordInterval CreateRecordInterval(RecordingInterval interval) =>
		new(interval.BeginTime, interval.EndTime, (Client.SDK.RecordingContent)((int)interval.Contents & ~(int)Client.SDK.RecordingContent.Backup));

	/// <summary>
	/// Asks the archive for the range's records in the background, once at a time for a range; the
	/// archive tells of them by RecordsChanged.
	/// </summary>
	protected void AddDeferredRequest(TimeRange range)
	{
		lock (_deferredRequests)
		{
			if (!_deferredRequests.Add(range))
				return;
		}

		_ = Task.Run(async () =>
		{
			try
			{
				await GetRecordsAsync(range, true, _lifetime.Token).ConfigureAwait(false);
			}
			finally
			{
				lock (_deferredRequests)
					_deferredRequests.Remove(range);
			}
		});
	}

	private void Records_DaysChanged(object? sender, NotifyCollectionChangedEventArgs e)
	{
		lock (_days)
		{
			_hasDays = true;
			foreach (var day in e.NewItems?.Cast<DateTime>() ?? [])
				_days.Add(day.Date);
			foreach (var day in e.OldItems?.Cast<DateTime>() ?? [])
				_days.Remove(day.Date);
		}

		UpdateDays();
	}

	/// <summary>
	/// The records of a range, read again when the archive's records of the range change.
	/// </summary>
	private sealed class ArchiveStorageRecords : StorageRecordsBase
	{
		private readonly V1RecordsSourceBase _source;
		private IReadOnlyList<RecordInterval> _records = [];

		public ArchiveStorageRecords(V1RecordsSourceBase source, TimeRange range) : base(range)
		{
			_source = source;
			_source.Records.RecordsChanged += Records_RecordsChanged;
			_source.TryGetRecordsSnapshot(Range, true, out _records);
		}

		public override IReadOnlyList<RecordInterval> GetSnapshot() => _records;

		public override void Dispose()
		{
			_source.Records.RecordsChanged -= Records_RecordsChanged;
		}

		private void Records_RecordsChanged(object? sender, Archive.TimeRange changed)
		{
			if (changed.Start <= Range.End && Range.Start <= changed.End)
				Update();
		}

		private void Update()
		{
			if (!_source.TryGetRecordsSnapshot(Range, true, out var records))
				return;
			_records = records;
			OnRecordsChanged();
		}
	}
}
