/*
 * Builds the three archive event streams the client offers, handing each the services this factory
 * was constructed with.
 */
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.ViewModels;

public class ArchiveEventsStreamFactory : IArchiveEventsStreamFactory
{
    public ArchiveEventsStreamFactory(IServerProvider serverProvider, IAnalyticsLinkService analyticsLinkService,
        IAnalyticsEventsFactory analyticsEventsFactory, EventFormatter eventFormatter)
    {
        ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
        AnalyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));
        AnalyticsEventsFactory =
            analyticsEventsFactory ?? throw new ArgumentNullException(nameof(analyticsEventsFactory));
        EventFormatter = eventFormatter ?? throw new ArgumentNullException(nameof(eventFormatter));
    }

    private IServerProvider ServerProvider { get; }
    private IAnalyticsLinkService AnalyticsLinkService { get; }
    private IAnalyticsEventsFactory AnalyticsEventsFactory { get; }
    private EventFormatter EventFormatter { get; }

    /// <summary>
    /// Analytics-server events are fetched by AnalyticsArchiveEventsStream and turned into view
    /// models by EventStreamAdapter, which also forwards counting to it.
    /// </summary>
    public IArchiveEventsStream<AnalyticsEventViewModel> CreateAnalyticsServerStream()
    {
        return new EventStreamAdapter(new AnalyticsArchiveEventsStream(ServerProvider, AnalyticsLinkService),
            AnalyticsEventsFactory);
    }

    /// <summary>
    /// Video-server analytics are read from channel archives through AnalyticEventsReceiver and
    /// wrapped the same way.
    /// </summary>
    public IArchiveEventsStream<AnalyticsEventViewModel> CreateVideoServerAnalyticsStream()
    {
        return new EventStreamAdapter(new AnalyticEventsReceiver(), AnalyticsEventsFactory);
    }

    /// <summary>
    /// Log messages take a separate path without the adapter: LogEventsReceiver is wrapped by
    /// SystemEventsReceiver together with the event formatter.
    /// </summary>
    public IArchiveEventsStream<LogMessageData> CreateVideoServerLogStream()
    {
        return new SystemEventsReceiver(new LogEventsReceiver(), EventFormatter);
    }
}
