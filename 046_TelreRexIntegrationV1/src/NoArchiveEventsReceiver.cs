using TelreRex.Client.SDK;

namespace TelreRex.IntegrationV1;

/// <summary>
/// Recorded events that this server's archive cannot give here, its analytics events: the
/// converter of its analytics packets (ChannelAnalyticsEventsFactory) is written for another
/// generation of the server's event codes. It ends at once with none.
/// </summary>
internal sealed class NoArchiveEventsReceiver<T> : IArchiveEventsReceiver<T>
{
	public bool IsEnded => true;

	public IAsyncEnumerable<T> GetEventsAsync(LogQuery logQuery, IArchiveEventsReceiverReporter reporter, CancellationToken cancellationToken) =>
		AsyncEnumerable.Empty<T>();

	public Task<IReadOnlyList<DateTime>> GetAvailableDaysAsync(LogQuery logQuery, IArchiveEventsReceiverReporter reporter, CancellationToken cancellationToken) =>
		Task.FromResult<IReadOnlyList<DateTime>>([]);

	public Task<IReadOnlyList<DateTime>> GetAvailableDaysAsync(CancellationToken cancellationToken) =>
		Task.FromResult<IReadOnlyList<DateTime>>([]);

	public void Pause()
	{
	}

	public void Resume()
	{
	}

	public void Dispose()
	{
	}
}
