using System.Runtime.CompilerServices;
using System.Threading.Channels;
using TelreRex.Archive;
using TelreRex.Client.SDK;

namespace TelreRex.IntegrationV1;

/// <summary>
/// Reads what an archive recorded from a query's start: the subscription plays it forward, and the
/// entries that OnNewMedia makes of its packets come out of GetEventsAsync in order, until the
/// archive ends or a packet passes the query's end. Playback pauses while SuspendThreshold entries
/// wait to be read, and goes on when ResumeThreshold are left.
/// </summary>
internal abstract class LogInteractionBase<T> : IArchiveEventsReceiver<T>
{
	private readonly TelreRexArchiveSubscription _subscription;
	private readonly Channel<T> _entries = System.Threading.Channels.Channel.CreateUnbounded<T>();
	private IArchiveEventsReceiverReporter? _reporter;
	private DateTime _endTime = DateTime.MaxValue;
	private int _waiting;

	protected abstract int SuspendThreshold { get; }

	protected abstract int ResumeThreshold { get; }

	public bool IsEnded { get; private set; }

	protected LogInteractionBase(TelreRexArchiveSubscription subscription)
	{
		_subscription = subscription ?? throw new ArgumentNullException(nameof(subscription));
		_subscription.NewMedia += Subscription_NewMedia;
		_subscription.EndOfRecording += Subscription_EndOfRecording;
		_subscription.Disconnected += Subscription_Disconnected;
		_subscription.NoDisks += Subscription_NoDisks;
		_subscription.ConnectionsLimit += Subscription_ConnectionsLimit;
	}

	public async IAsyncEnumerable<T> GetEventsAsync(LogQuery logQuery, IArchiveEventsReceiverReporter reporter,
		[EnumeratorCancellation] CancellationToken cancellationToken)
	{
		_reporter = reporter;
		_endTime = logQuery.EndTime;
		await ConnectAsync(cancellationToken).ConfigureAwait(false);
		var settings = _subscription.CreatePlaybackSettings();
		settings.Position = logQuery.StartTime;
		settings.Direction = ArchivePlayDirection.Forward;
		settings.ForceRewind = true;
		SetupSettings(logQuery, settings);
		await _subscription.ApplyPlaybackSettingsAsync(settings, cancellationToken).ConfigureAwait(false);
		await foreach (var entry in _entries.Reader.ReadAllAsync(cancellationToken).ConfigureAwait(false))
		{
			if (Interlocked.Decrement(ref _waiting) == ResumeThreshold)
				_subscription.Continue();
			yield return entry;
		}
	}

	/// <summary>
	/// The days of the query's span that have records.
	/// </summary>
	public async Task<IReadOnlyList<DateTime>> GetAvailableDaysAsync(LogQuery logQuery, IArchiveEventsReceiverReporter reporter,
		CancellationToken cancellationToken)
	{
		_reporter = reporter;
		return await GetDaysAsync(new Archive.TimeRange(logQuery.StartTime, logQuery.EndTime), cancellationToken).ConfigureAwait(false);
	}

	public Task<IReadOnlyList<DateTime>> GetAvailableDaysAsync(CancellationToken cancellationToken) =>
		GetDaysAsync(new Archive.TimeRange(DateTime.MinValue, DateTime.MaxValue), cancellationToken);

	public void Pause() => _subscription.Pause();

	public void Resume() => _subscription.Continue();

	protected abstract void OnNewMedia(MediaPacket mediaPacket);

	protected abstract void SetupSettings(LogQuery logQuery, PlaybackSettings subSettings);

	protected abstract void OnEndOfRecordsInternal();

	protected void OnNewLogData(T entry)
	{
		if (_entries.Writer.TryWrite(entry) && Interlocked.Increment(ref _waiting) == SuspendThreshold)
			_subscription.Pause();
	}

	private async Task<IReadOnlyList<DateTime>> GetDaysAsync(Archive.TimeRange range, CancellationToken cancellationToken)
	{
		await ConnectAsync(cancellationToken).ConfigureAwait(false);
		var records = await _subscription.Records.GetSummaryAsync(range, RecordsDetalization.DaysList, cancellationToken).ConfigureAwait(false);
		return records.Select(record => record.BeginTime.Date).Distinct().OrderBy(day => day).ToList();
	}

	private async Task ConnectAsync(CancellationToken cancellationToken)
	{
		if (!_subscription.IsConnected)
			await _subscription.ConnectAsync(cancellationToken).ConfigureAwait(false);
	}

	private void Subscription_NewMedia(object? sender, MediaPacket packet)
	{
		if (packet.Timestamp > _endTime)
			End();
		else
			OnNewMedia(packet);
	}

	private void Subscription_EndOfRecording(object? sender, EventArgs e) => End();

	private void Subscription_Disconnected(object? sender, DisconnectedEventArgs e)
	{
		if (!IsEnded)
			_reporter?.ReportServerDisconnected();
		End();
	}

	private void Subscription_NoDisks(object? sender, EventArgs e) => _reporter?.ReportNoDisks();

	private void Subscription_ConnectionsLimit(object? sender, EventArgs e) => _reporter?.ReportConnectionsLimit();

	private void End()
	{
		if (IsEnded)
			return;
		IsEnded = true;
		OnEndOfRecordsInternal();
		_entries.Writer.TryComplete();
	}

	public void Dispose()
	{
		_subscription.NewMedia -= Subscription_NewMedia;
		_subscription.EndOfRecording -= Subscription_EndOfRecording;
		_subscription.Disconnected -= Subscription_Disconnected;
		_subscription.NoDisks -= Subscription_NoDisks;
		_subscription.ConnectionsLimit -= Subscription_ConnectionsLimit;
		_subscription.Close();
		_entries.Writer.TryComplete();
	}
}
