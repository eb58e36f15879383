/*
 * Wraps a raw analytics event stream so callers receive view models. Events must pass the
 * settings' event filter, and each accepted one is then converted by the factory in archive
 * context.
 */
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.ViewModels;

public class EventStreamAdapter : IArchiveEventsStream<AnalyticsEventViewModel>, IArchiveEventsCount
{
    public EventStreamAdapter(IArchiveEventsStream<AnalyticsEvent> baseStream,
        IAnalyticsEventsFactory analyticsEventsFactory)
    {
        BaseStream = baseStream ?? throw new ArgumentNullException(nameof(baseStream));
        AnalyticsEventsFactory = analyticsEventsFactory ?? throw new ArgumentNullException(nameof(analyticsEventsFactory));
    }

    private IArchiveEventsStream<AnalyticsEvent> BaseStream { get; }
    private IAnalyticsEventsFactory AnalyticsEventsFactory { get; }
  
    public IAsyncEnumerable<AnalyticsEventViewModel> GetEventsAsync(IEventsSearchInputDataProvider settings,
        IArchiveEventsReceiverReporter reporter, CancellationToken cancellationToken)
    {
        // Filtering runs before conversion, so rejected events never reach the factory;
        // SelectAwait converts one event at a time and keeps the base stream's order.
        return BaseStream.GetEventsAsync(settings, reporter, cancellationToken)
            .Where(x => EventFilterExtensions.IsEventAcceptable(settings.FilterEvents, x))
            .SelectAwait(async ev =>
                await AnalyticsEventsFactory.GetEventViewModelAsync(ev, Models.Analytics.EventContext.ArchiveRestrict, cancellationToken)
                    .ConfigureAwait(false));
    }

    public Task<int> GetEventsCountAsync(IEventsSearchInputDataProvider settings, CancellationToken cancellationToken)
    {
        // Counting is forwarded only when the wrapped stream can count; otherwise the result is 0,
        // which looks the same as an empty result.
        if (BaseStream is IArchiveEventsCount counter) return counter.GetEventsCountAsync(settings, cancellationToken);
        return Task.FromResult(0);
    }
}
