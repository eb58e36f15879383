using TelreRex.Client.SDK.Reports;

namespace TelreRex.Client.SDK;

/// <summary>
/// Search of a server's stored analytics events by time, channels, event and object types.
/// </summary>
public interface IBasicEventsSearch
{
    IAsyncEnumerable<AnalyticsEvent> GetEventsAsync(EventsFilterRequest request, CancellationToken cancellationToken);

    /// <summary>
    /// Returns the ids only; GetEventsAsync(GetEventsRequest) loads the events.
    /// </summary>
    Task<IReadOnlyList<string>> FindEventsAsync(EventsFilterRequest request, CancellationToken cancellationToken);

    Task<IReadOnlyList<AnalyticsEvent>> GetEventsAsync(GetEventsRequest request, CancellationToken cancellationToken);
}
