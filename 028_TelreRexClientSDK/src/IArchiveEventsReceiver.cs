namespace TelreRex.Client.SDK;

/// <summary>
/// Reads the events (or log messages) that an archive recorded for the channels of a query.
/// </summary>
public interface IArchiveEventsReceiver<T> : IDisposable
{
    bool IsEnded { get; }

    IAsyncEnumerable<T> GetEventsAsync(LogQuery logQuery, IArchiveEventsReceiverReporter reporter, CancellationToken cancellationToken);

    /// <summary>
    /// The days with events for the query's channels.
    /// </summary>
    Task<IReadOnlyList<DateTime>> GetAvailableDaysAsync(LogQuery logQuery, IArchiveEventsReceiverReporter reporter, CancellationToken cancellationToken);

    Task<IReadOnlyList<DateTime>> GetAvailableDaysAsync(CancellationToken cancellationToken);

    void Pause();

    void Resume();
}

/// <summary>
/// Told why an archive could not give its events.
/// </summary>
public interface IArchiveEventsReceiverReporter
{
    bool HasErrors { get; }

    void Reset();

    void ReportNoDisks();

    void ReportConnectionsLimit();

    void ReportServerDisconnected();
}

/// <summary>
/// The time span and the channels whose archived events are wanted.
/// </summary>
public sealed class LogQuery(DateTime startTime, DateTime endTime, IReadOnlyList<Marker> channels)
{
    public DateTime StartTime { get; } = startTime;

    public DateTime EndTime { get; } = endTime;

    public IReadOnlyList<Marker> Channels { get; } = channels;
}
