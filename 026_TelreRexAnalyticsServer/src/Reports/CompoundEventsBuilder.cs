/*
 * Answers compound (gesture-condition) event queries for one analytics server. It turns client SDK
 * requests into calls on the analytics HTTP service's gesture-condition endpoints and turns the
 * replies back into client SDK types. Every public method first checks that the server supports
 * gesture conditions and returns an empty result when it does not. Each HTTP call uses parameters
 * built from the shared server with a fixed 10-second timeout. The two event queries rethrow
 * failures after wrapping them, while condition listing swallows failures and returns whatever it
 * has gathered.
 */
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Client.SDK;
using TelreRex.UICommon;
using AlarmConditionDescription = TelreRex.Client.SDK.AlarmConditionDescription;
using ChannelsGroup = TelreRex.Client.SDK.ChannelsGroup;
using GestureCondition = TelreRex.Client.SDK.Events.GestureCondition;
using GestureConditionEvent = TelreRex.Client.SDK.GestureConditionEvent;

namespace TelreRex.AnalyticsServer.Reports;

public class CompoundEventsBuilder: ICompoundEvents
{
    public CompoundEventsBuilder(AnalyticsServer server, AnalyticServiceHttp httpService)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
        HttpService = httpService ?? throw new ArgumentNullException(nameof(httpService));
    }

    private AnalyticsServer Server { get; }

    private AnalyticServiceHttp HttpService { get; }

    /// <summary>
    /// Passed into every request through GetParameters, and it also sets how long each
    /// single-condition read in GetConditionsAsync may run.
    /// </summary>
    private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Builds a new parameter set on each call, so every request is authorised against the server's
    /// current state.
    /// </summary>
    private RequestParameters GetParameters()
    {
        return AuthServerParameter.GetParameters(Server, RequestTimeout);
    }

    public async Task<FindCompoundEventsResponse> FindCompoundEventsAsync(
        FindCompoundEventsRequest request,
        CancellationToken cancellationToken)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        // An unsupported server gives an empty id list, not an error, so callers simply see no
        // events.
        if (!AnalyticsServerFeatures.IsGestureConditionsSupported(Server))
        {
            return new FindCompoundEventsResponse(Array.Empty<string>());
        }

        try
        {
            var serverRequest = ConvertRequest(request);

            var response = await HttpService.GestureConditionEvents.FindEventsAsync(
                serverRequest, GetParameters(), cancellationToken)
                .ConfigureAwait(false);

            return new FindCompoundEventsResponse(response.Events);
        }
        catch (Exception ex)
        {
            // Every exception from request conversion or the HTTP call, cancellation included,
            // goes through WrapException before it is rethrown.
            throw AnalyticsExceptionEx.WrapException(ex);
        }
    }

    /// <summary>
    /// Copies the time window, condition ids and maximum count field by field; the range is not
    /// checked here.
    /// </summary>
    static FindGestureConditionEventsRequest ConvertRequest(FindCompoundEventsRequest request)
    {
        return new FindGestureConditionEventsRequest
        {
            StartTime = request.StartTime,
            EndTime = request.EndTime,
            ConditionsIds = request.Conditions,
            Count = request.Count
        };
    }

    public async Task<IReadOnlyList<GestureConditionEvent>> GetCompoundEventsAsync(
        GetCompoundEventsRequest request,
        CancellationToken cancellationToken)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        if (!AnalyticsServerFeatures.IsGestureConditionsSupported(Server))
        {
            return Array.Empty<GestureConditionEvent>();
        }

        try
        {
            var serverRequest = ConvertRequest(request);

            var response = await HttpService.GestureConditionEvents.GetEventsAsync(
                serverRequest, GetParameters(), cancellationToken)
                .ConfigureAwait(false);

            return CreateEvents(response);
        }
        catch (Exception ex)
        {
            throw AnalyticsExceptionEx.WrapException(ex);
        }
    }

    /// <summary>
    /// Makes one client event per server event, keeping the server's order.
    /// </summary>
    IReadOnlyList<GestureConditionEvent> CreateEvents(GetGestureConditionEventsResponse response)
    {
        return response.Events.Select(Convert).ToList();
    }

    GestureConditionEvent Convert(TelreRex.Analytics.SDK.GestureConditionEvent ev)
    {
        // Timestamp is the later of the face and gesture timestamps: a face event at 12 s and a
        // gesture event at 9 s give 12 s, and equal values take the gesture timestamp.
        return new GestureConditionEvent(Marker.Empty, Server.Marker)
        {
            ID = ev.ID,
            Timestamp = ev.FaceEvent.Timestamp > ev.GestureEvent.Timestamp
                ? ev.FaceEvent.Timestamp
                : ev.GestureEvent.Timestamp,
            Gesture = PersonGestureTypesConverter.Convert(ev.Gesture),
            Condition = new AlarmConditionDescription(ev.Condition.Id, ev.Condition.Name, ev.Condition.Description),
            TriggeredChannelsGroups = ev.TriggeredChannelsGroups
        };
    }

    static GetGestureConditionEventsRequest ConvertRequest(GetCompoundEventsRequest request)
    {
        return new GetGestureConditionEventsRequest
        {
            Events = request.Ids
        };
    }

    /// <summary>
    /// Reads the list of condition descriptions first, then reads each condition in full one at a
    /// time, in description order, and converts the ones it keeps.
    /// </summary>
    public async Task<IReadOnlyList<GestureCondition>> GetConditionsAsync(bool withDeleted, CancellationToken cancellationToken)
    {
        if (!AnalyticsServerFeatures.IsGestureConditionsSupported(Server))
        {
            return Array.Empty<GestureCondition>();
        }

        var result = new List<GestureCondition>();

        // Cancellation, connection failures and HTTP timeouts end the loop silently; any other
        // exception is written to the console. In every case the conditions collected before the
        // failure are returned, so the list may be partial.
        try
        {
            var descriptions = await HttpService.GestureConditions
                .ReadAllDescriptionsAsync(GetParameters(), cancellationToken);

            foreach (var description in descriptions)
            {
                // Each single-condition read gets its own token that expires after the parameters'
                // timeout, so one slow read cannot stall the loop for longer than that.
                using var linkedCts = new CancellationTokenSource(GetParameters().Timeout);

                var condition =
                    await HttpService.GestureConditions.ReadAsync(description.Id, GetParameters(),
                        linkedCts.Token);

                // A condition that reads back as null is skipped and does not end the loop.
                if (condition == null)
                {
                    continue;
                }

                // With withDeleted false, conditions marked deleted are skipped; with withDeleted
                // true, all conditions are kept.
                if (!withDeleted && condition.IsDeleted != withDeleted)
                {
                    continue;
                }

                // Null person groups become null entries in the list rather than being dropped,
                // and channel groups behave the same way through Convert.
                var forwardCondition = new GestureCondition(condition.Id,
                    condition.Name,
                    condition.Description,
                    condition.ChannelGroups.Select(Convert).ToList(),
                    condition.PersonGroups.Select(ToGroupList).ToList(),
                    PersonGestureTypesConverter.Convert(condition.Gesture),
                    condition.ReactionTime,
                    condition.IsDeleted)
                {
                    Server = Server,
                    Marker = Server.Marker
                };

                result.Add(forwardCondition);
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
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }

        return result;
    }

    private GroupList? ToGroupList(PersonGroup? personGroup)
    {
        if (personGroup == null)
        {
            return null;
        }

        return new GroupList
        {
            SourceServer = Server.Marker,
            Color = personGroup.Color,
            ID = personGroup.ID,
            Name = personGroup.Name
        };
    }

    /// <summary>
    /// Returns null for a null group, so the resulting channel-group list can contain nulls.
    /// </summary>
    private static ChannelsGroup? Convert(TelreRex.Analytics.SDK.ChannelsGroup group)
    {
        if (group == null)
        {
            return null;
        }

        return new ChannelsGroup(group.Id, group.Name, group.Description);
    }
}
