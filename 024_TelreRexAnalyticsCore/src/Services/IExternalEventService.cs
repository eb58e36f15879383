/*
 * Queues aggregated events by route key: push adds one, and pop streams that key's events
 * asynchronously.
 */
namespace TelreRex.Analytics.Core.Services;

public interface IExternalEventService
{
    ValueTask PushAsync(string routeKey, AggregatedEvent analyticsEvent);

    IAsyncEnumerable<AggregatedEvent> PopAsync(string routeKey, CancellationToken cancellationToken);
}
