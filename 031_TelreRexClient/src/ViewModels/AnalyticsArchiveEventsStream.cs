/*
 * Merges analytics events for the chosen channels from every distinct analytics search service the
 * server provider exposes, and counts them the same way. Both public methods first gather the
 * services, then build one EventsFilterRequest from the settings and send that same request to
 * each service. Events come back as one stream combined by ascending Timestamp, while the count is
 * the sum of the per-service counts. Having no services, no channel markers or an empty type list
 * makes them throw ArgumentOutOfRangeException.
 */
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.SDK.Reports;

namespace TelreRex.Client.ViewModels;

public class AnalyticsArchiveEventsStream: IArchiveEventsStream<AnalyticsEvent>, IArchiveEventsCount
{
    public AnalyticsArchiveEventsStream(IServerProvider serverProvider, IAnalyticsLinkService analyticsLinkService)
    {
        ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
        AnalyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));
    }

    private IServerProvider ServerProvider { get; }
    private IAnalyticsLinkService AnalyticsLinkService { get; }

    public IAsyncEnumerable<AnalyticsEvent> GetEventsAsync(IEventsSearchInputDataProvider settings,
        IArchiveEventsReceiverReporter reporter, CancellationToken cancellationToken)
    {
        // Every service is queried whichever channels were chosen; the channel restriction travels
        // inside the request instead.
        var servers = GetAllAnalyticsServers();
        if (servers.Count == 0) throw new ArgumentOutOfRangeException(nameof(servers));

        var filterRequest = CreateEventsFilterRequest(settings);

        // One event stream per service, each asked with the identical request in ascending time
        // order.
        var enumerators = servers.Select(x => x.GetEventsAsync(filterRequest, cancellationToken));

        // The comparer on Timestamp is what GetSortedStreamAsync uses to combine the per-service
        // streams into one sequence.
        return enumerators.GetSortedStreamAsync((a, b) => a.Timestamp.CompareTo(b.Timestamp), cancellationToken);
    }

    /// <summary>
    /// Analytics may be null, and so may its search service; both drop out at the null filter, and
    /// Distinct keeps a service shared by several servers only once.
    /// </summary>
    private IReadOnlyList<IBasicEventsSearch> GetAllAnalyticsServers()
    {
        return ServerProvider.Servers
            .Select(x => x.Analytics?.BasicEventsSearch!)
            .Where(x => x != null!)
            .Distinct()
            .ToArray();
    }

    /// <summary>
    /// Maps each channel to its analyzers through the link service and removes duplicate analyzers.
    /// It then takes each analyzer server's search service, skipping servers without analytics or
    /// without a search service, and dedupes again because two analyzers may share one service.
    /// </summary>
    private IReadOnlyList<IBasicEventsSearch> GetRelatedServers(IEnumerable<IServerChannel> channels)
    {
        var servers = channels.SelectMany(x => AnalyticsLinkService.GetAnalyzers(x)).Distinct().ToList();

        return servers.Select(x => x.Server.Analytics)
            .Where(x => x != null!)
            .Select(x => x!.BasicEventsSearch)
            .Where(x => x != null!)
            .Distinct()
            .ToList();
    }

    /// <summary>
    /// Returns null, meaning no type restriction, when the filter yields exactly the full
    /// view-model type list, compared in order by SequenceEqual. Any narrower result is returned as
    /// is.
    /// </summary>
    private static IReadOnlyList<Type>? GetEventTypes(IElementFilter eventFilter)
    {
        var types = eventFilter.GetEventTypesForSearch(EventFilterExtensions.GetEventTypesForFilterViewModel())
            .ToArray();
        if (types.SequenceEqual(EventFilterExtensions.GetEventTypesForFilterViewModel())) return null;

        return types;
    }

    private static IReadOnlyList<Type>? GetObjectTypes(IElementFilter objectFilter)
    {
        var types = objectFilter
            .GetObjectTypesForSearch(ObjectFilterExtensions.GetObjectTypesForFilterViewModel()).ToArray();
        if (types.SequenceEqual(ObjectFilterExtensions.GetObjectTypesForFilterViewModel())) return null;

        return types;
    }

    public async Task<int> GetEventsCountAsync(IEventsSearchInputDataProvider settings, CancellationToken cancellationToken)
    {
        var servers = GetAllAnalyticsServers();
        if (servers.Count == 0) throw new ArgumentOutOfRangeException(nameof(servers));

        var filterRequest = CreateEventsFilterRequest(settings);

        var sum = 0;
        // Services are asked one after another, not in parallel; with counts of 3 and 5 the total
        // is 8.
        foreach (var server in servers)
        {
            var count = await server.FindEventsAsync(filterRequest, cancellationToken);
            sum += count.Count;
        }

        return sum;
    }

    private static EventsFilterRequest CreateEventsFilterRequest(IEventsSearchInputDataProvider settings)
    {
        // Channels whose Channel is null, and markers that come out null, are skipped; if none
        // remain the request is refused.
        var markers = settings.Channels.Select(x => x.Channel).Where(x => x != null).Select(x => x.GetMarker())
            .Where(x => x != null!).ToList();

        if (markers.Count == 0) throw new ArgumentOutOfRangeException(nameof(markers));

        var eventTypes = GetEventTypes(settings.FilterEvents);
        // A null list passes as unrestricted, while an explicitly empty list is an error.
        if (eventTypes != null && eventTypes.Count == 0) throw new ArgumentOutOfRangeException(nameof(eventTypes));

        var objectTypes = GetObjectTypes(settings.FilterObjects);
        if (objectTypes != null && objectTypes.Count == 0) throw new ArgumentOutOfRangeException(nameof(objectTypes));

        return new EventsFilterRequest
        {
            StartTime = settings.StartTime,
            EndTime = settings.EndTime,
            Channels = markers,
            EventTypes = eventTypes,
            ObjectTypes = objectTypes,
            OrderByDescending = false
        };
    }
}
