/*
 * Contracts for searching archive events. One streams events asynchronously from search settings
 * and reports progress through a receiver reporter; its covariant TEvent lets a stream of derived
 * events stand in for a base-type stream. One counts the events that match the same settings.
 * IElementFilter answers per runtime Type whether an element is needed, with Block and Allow
 * calls.
 */
using TelreRex.Client.SDK.Reports;

namespace TelreRex.Client.SDK.Events;

public interface IArchiveEventsStream<out TEvent> {
    IAsyncEnumerable<TEvent> GetEventsAsync(IEventsSearchInputDataProvider settings, IArchiveEventsReceiverReporter reporter, CancellationToken cancellationToken);
}

public interface IArchiveEventsCount {
    /// <summary>
    /// Кол-во событий для заданного поиска
    /// </summary>
    Task<int> GetEventsCountAsync(IEventsSearchInputDataProvider settings, CancellationToken cancellationToken);
}

public interface IElementFilter {
    bool IsNeed(Type type);
    void Block(Type type);
    void Allow(Type type);
}
