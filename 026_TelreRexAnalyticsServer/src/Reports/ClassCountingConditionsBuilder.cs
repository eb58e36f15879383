/*
 * Turns an analytics server's class-counting conditions and their alarm and notify events into
 * client SDK objects, reading them through an HTTP service. Each request gets its auth parameters
 * and a 20-second timeout from GetParameters. The event methods return nothing, without calling
 * the server, when the feature check fails. Alarm events are found as ids first, then fetched and
 * converted in pages by a converter bound to the same server. Condition reads swallow failures and
 * return what they have, while the alarm-event methods wrap exceptions and rethrow them.
 */
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;
using AnalyticsEvent = TelreRex.Client.SDK.AnalyticsEvent;
using ChannelsGroup = TelreRex.Client.SDK.ChannelsGroup;
using ClassCountingCondition = TelreRex.Client.SDK.ClassCountingCondition;
using GetEventsRequest = TelreRex.Client.SDK.GetEventsRequest;

namespace TelreRex.AnalyticsServer.Reports;

public class ClassCountingConditionsBuilder : IServerConditions
{
    /// <summary>
    /// Goes into every request's parameters, and also sets the lifetime of the per-condition
    /// cancellation sources in the read methods.
    /// </summary>
    private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(20);
    private readonly AnalyticsEventConverter _eventConverter;

    public ClassCountingConditionsBuilder(AnalyticsServer server, AnalyticServiceHttp httpService)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
        HttpService = httpService ?? throw new ArgumentNullException(nameof(httpService));
        // Built once for this server and shared by the alarm and notify conversion pipelines.
        _eventConverter = new AnalyticsEventConverter(server);
    }

    private AnalyticsServer Server { get; }
    private AnalyticServiceHttp HttpService { get; }

    /// <summary>
    /// Expression-bodied, so the support check runs again each time this is read rather than once
    /// at construction.
    /// </summary>
    private bool CountingConditionsSupported => AnalyticsServerFeatures.IsClassCountingConditionsSupported(Server);

    /// <summary>
    /// Builds a fresh parameter set on each call; the loop in GetConditionsAsync calls it several
    /// times per condition.
    /// </summary>
    private RequestParameters GetParameters()
    {
        return AuthServerParameter.GetParameters(Server, RequestTimeout);
    }

    /// <summary>
    /// Получает список описаний условий
    /// </summary>
    /// <param name="withDeleted">
    /// true - требуется получить удаленные, false - только существующие, т.к. обращение к дочерним узлам дорого,
    /// то сразу можно указать какие дочерние узлы получать, чтобы не было 2 обращений (получение списка и получение
    /// конкретного)
    /// </param>
    /// <param name="cancellationToken"></param>
    public async Task<ServerConditionsResponse> GetConditionsAsync(bool withDeleted, CancellationToken cancellationToken)
    {
        var rules = new List<ClassCountingCondition>();

        try
        {
            // Two steps: one call lists all descriptions, then each condition is read in full by
            // its id.
            foreach (var description in await HttpService.ClassCountingCondition.ReadAllDescriptionsAsync(
                         GetParameters(), cancellationToken))
            {
                // Each per-condition read is bounded only by this timeout token; the caller's
                // cancellationToken is passed only to the listing call above.
                using var cancellation = new CancellationTokenSource(GetParameters().Timeout);
                var serverCondition = await HttpService.ClassCountingCondition.ReadAsync(description.Id, GetParameters(),
                    cancellation.Token);
                if (serverCondition == null) continue;
                // With withDeleted false, a condition whose IsDeleted is true differs from false
                // and is skipped; with withDeleted true the test short-circuits and every non-null
                // condition is kept.
                if (!withDeleted && serverCondition.IsDeleted != withDeleted) continue;

                var condition = Create(serverCondition);

                rules.Add(condition);
            }
        }
        catch (TaskCanceledException)
        {
        }
        catch (OperationCanceledException)
        {
        }
        catch (ConnectFailureException)
        {
        }
        catch (HttpTimeoutException)
        {
        }
        catch (Exception e)
        {
            // Any other exception is printed to the console, and the conditions collected before
            // it are still returned, as with the cases caught above.
            Console.WriteLine(e);
        }

        return new ServerConditionsResponse(rules);
    }

    /// <summary>
    /// Получает условие по его идентификатору
    /// </summary>
    public async Task<ClassCountingCondition> GetConditionAsync(string id, CancellationToken cancellationToken)
    {
        try
        {
            // The single id is read as a one-item list, the first returned entry is read again by
            // its id, and the method returns on that first pass, so later entries are never
            // reached.
            foreach (var listedCondition in await HttpService.ClassCountingCondition.ReadAsync(new[] { id }, GetParameters(),
                         cancellationToken))
            {
                using var cancellation = new CancellationTokenSource(GetParameters().Timeout);
                var classCountingCondition = await HttpService.ClassCountingCondition.ReadAsync(listedCondition.Id,
                    GetParameters(), cancellation.Token);
                return Create(classCountingCondition);
            }
        }
        catch (TaskCanceledException)
        {
        }
        catch (OperationCanceledException)
        {
        }
        catch (ConnectFailureException)
        {
        }
        catch (HttpTimeoutException)
        {
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }

        // Reached on an empty result or any caught failure; callers receive a condition whose id
        // is string.Empty instead of an exception.
        return new ClassCountingCondition(string.Empty);
    }

    public async IAsyncEnumerable<AnalyticsEvent> GetAlarmEventsAsync(ClassCountingEventsFilterRequest request,
        [System.Runtime.CompilerServices.EnumeratorCancellation]
        CancellationToken cancellationToken)
    {
        // The whole id list is fetched before the first event is yielded; when the feature is
        // unsupported it is empty and the stream ends at once.
        var eventsIds = await FindAlarmEventsAsync(request, cancellationToken)
            .ConfigureAwait(false);

        // Each page of ids becomes its own GetEventsRequest, so events are yielded as each page
        // comes back rather than after all pages are fetched.
        foreach (var items in eventsIds.SplitIntoPages(1))
        {
            var eventsRequest = new GetEventsRequest(items, request.WithPictures);
            foreach (var eventItem in await GetAlarmEventsAsync(eventsRequest, cancellationToken).ConfigureAwait(false))
            {
                yield return eventItem;
            }
        }
    }

    /// <summary>
    /// Получает события по конкретным событиям
    /// </summary>
    public async Task<IReadOnlyList<AnalyticsEvent>> GetAlarmEventsAsync(GetEventsRequest request,
        CancellationToken cancellationToken)
    {
        try
        {
            if (!CountingConditionsSupported)
            {
                return Array.Empty<AnalyticsEvent>();
            }

            var eventsRequest = new GetClassCountingAlarmEventsRequest { Events = request.Ids };
            var events = await HttpService.ClassCountingEvents
                .GetClassCountingAlarmEventsAsync(eventsRequest, GetParameters(), cancellationToken)
                .ConfigureAwait(false);

            // Raw events are wrapped as ReceivedEvent and converted, and null conversions are
            // dropped, so three requested ids with one failed conversion give two events.
            return events.Events
                .Select(x => new ReceivedEvent(x))
                .Select(x => _eventConverter.Convert(x))
                .Where(x => x != null)
                .Select(x => x!)
                .ToArray();
        }
        catch (Exception exception)
        {
            // The second argument is always false here, whereas FindAlarmEventsAsync passes the
            // caller token's cancellation state.
            throw AnalyticsExceptionEx.WrapException(exception, false);
        }
    }
    
    /// <summary>
    /// Ищет события по условиям
    /// </summary>
    public async Task<IReadOnlyList<string>> FindAlarmEventsAsync(ClassCountingEventsFilterRequest request,
        CancellationToken cancellationToken)
    {
        try
        {
            if (!CountingConditionsSupported)
            {
                return Array.Empty<string>();
            }

            var filter = ConvertRequest(request);
            var answer = await HttpService.ClassCountingEvents
                .FindClassCountingAlarmEventsAsync(filter, GetParameters(), cancellationToken)
                .ConfigureAwait(false);

            return answer.Events;
        }
        catch (Exception exception)
        {
            // Passes whether the caller's token was cancelled by the time the exception was
            // caught.
            throw AnalyticsExceptionEx.WrapException(exception, cancellationToken.IsCancellationRequested);
        }
    }

    private FindClassCountingAlarmEventsRequest ConvertRequest(ClassCountingEventsFilterRequest request)
    {
        // Start and end times go through AsUnspecified; the condition ids, count and sort order
        // are copied unchanged.
        return new FindClassCountingAlarmEventsRequest
        {
            StartTime = request.StartTime.AsUnspecified(),
            EndTime = request.EndTime.AsUnspecified(),
            ConditionsIds = request.Conditions,
            Count = request.Count,
            OrderByDescending = request.OrderByDescending
        };
    }

    public async IAsyncEnumerable<AnalyticsEvent> GetNotifyEventsConditionAsync(GetEventsRequest request,
        [System.Runtime.CompilerServices.EnumeratorCancellation]
        CancellationToken cancellationToken)
    {
        // Unsupported servers give an empty stream with no HTTP call. This method has no
        // try/catch, so request failures reach the caller unwrapped.
        if (!CountingConditionsSupported) yield break;

        var eventsRequest = new GetClassCountingNotifyEventsRequest { Events = request.Ids };
        var events = await HttpService.ClassCountingEvents
            .GetClassCountingNotifyEventsAsync(eventsRequest, GetParameters(), cancellationToken)
            .ConfigureAwait(false);

        // The whole batch is converted and materialized before the first item is yielded, and null
        // conversions are dropped as in GetAlarmEventsAsync.
        var receivedEvents = events.Events
            .Select(x => new ReceivedEvent(x))
            .Select(x => _eventConverter.Convert(x))
            .Where(x => x != null)
            .Select(x => x!)
            .ToArray();

        foreach (var item in receivedEvents)
        {
            yield return item;
        }
    }

    private ClassCountingCondition Create(TelreRex.Analytics.SDK.ClassCountingCondition classCountingCondition)
    {
        // The client condition is tied to this server and its marker, then filled through
        // UpdateData with the condition type cast to int and the class type and group converted.
        var condition = new ClassCountingCondition(classCountingCondition.Id)
        {
            Server = Server,
            Marker = Server.Marker,
        };
        var group = Convert(classCountingCondition.Group);
        condition.UpdateData(classCountingCondition.Name, classCountingCondition.Description,
            (int)classCountingCondition.ConditionType,
            classCountingCondition.Value,
            ObjectClassTypesConverter.Convert(classCountingCondition.ClassType),
            group,
            classCountingCondition.IsDeleted);
        return condition;
    }

    private static ChannelsGroup? Convert(TelreRex.Analytics.SDK.ChannelsGroup? group)
    {
        // A missing group stays null rather than becoming an empty group.
        if (group == null) return null;

        return new ChannelsGroup(group.Id, group.Name, group.Description);
    }
}
