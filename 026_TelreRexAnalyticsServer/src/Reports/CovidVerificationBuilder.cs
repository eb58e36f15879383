/*
 * Adapts client SDK queries about code recognition and verification onto an HTTP analytics
 * service. Each public query converts the SDK request into its HTTP counterpart, calls the
 * matching service endpoint with freshly built authentication parameters, and maps the reply back
 * into SDK response types. GetRecentEventsAsync chains the two basic queries: it first finds
 * matching event ids, then fetches those events. The only state is the server and HTTP service
 * references, which are fixed at construction.
 */
using TelreRex.Client.SDK;
using TelreRex.Analytics.SDK.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK;
using FindCodeEventsRequest = TelreRex.Client.SDK.FindCodeEventsRequest;
using GetEventsRequest = TelreRex.Client.SDK.GetEventsRequest;

namespace TelreRex.AnalyticsServer.Reports;

public class CovidVerificationBuilder : ICovidVerification, ICodeSearch
{
    /// <summary>
    /// Fed into the request parameters of every HTTP call made here.
    /// </summary>
    private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(10);

    private AnalyticsServer Server { get; }
    private AnalyticServiceHttp HttpService { get; }

    /// <summary>
    /// Built anew for each call from the server and the fixed timeout, rather than cached.
    /// </summary>
    private RequestParameters GetParameters() => AuthServerParameter.GetParameters(Server, RequestTimeout);

    public CovidVerificationBuilder(AnalyticsServer server, AnalyticServiceHttp httpService)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
        HttpService = httpService ?? throw new ArgumentNullException(nameof(httpService));
    }

    public async Task<ObjectAppearanceIdResponse> FindEventsAsync(FindCodeEventsRequest request, CancellationToken cancellationToken)
    {
        if (request == null) throw new ArgumentNullException(nameof(request));

        try
        {
            // Conversion sits inside the try, so conversion failures are wrapped the same way as
            // HTTP failures.
            var httpRequest = ConvertRequest(request);
            var httpResponse = await HttpService.QrVerification.FindQrVerificationEventsAsync(httpRequest, GetParameters(), cancellationToken)
                .ConfigureAwait(false);
            // Only ids come back here; GetEventsAsync must be called with them to get event
            // details.
            return new ObjectAppearanceIdResponse() { Ids = httpResponse.Events };
        }
        catch (Exception ex)
        {
            throw AnalyticsExceptionEx.WrapException(ex);
        }
    }

    public async Task<CodeAppearanceResponse> GetEventsAsync(GetEventsRequest request, CancellationToken cancellationToken)
    {
        if (request == null) throw new ArgumentNullException(nameof(request));

        try
        {
            var httpRequest = ConvertRequest(request);
            var httpResponse = await HttpService.QrVerification.GetQrVerificationEventsAsync(httpRequest, GetParameters(), cancellationToken)
                .ConfigureAwait(false);

            return new CodeAppearanceResponse()
            {
                Appearances = httpResponse.Events.Select(Convert).ToList()
            };
        }
        catch (Exception ex)
        {
            throw AnalyticsExceptionEx.WrapException(ex);
        }
    }

    public async Task<CodeAppearanceResponse> GetRecentEventsAsync(LastCodeRecognitionRequest request, CancellationToken cancellationToken)
    {
        if (request == null) throw new ArgumentNullException(nameof(request));

        try
        {
            // Only markers and count are copied, and results are ordered newest first. StartTime,
            // EndTime and Code keep whatever values FindCodeEventsRequest gives them by default.
            var findRequest = new FindCodeEventsRequest()
            {
                Markers = request.Markers,
                Count = request.Count,
                OrderByDescending = true
            };

            var findResponse = await FindEventsAsync(findRequest, cancellationToken)
                .ConfigureAwait(false);

            // The ids found above are passed straight on, so the fetch covers exactly those
            // events.
            var getRequest = new GetEventsRequest(findResponse.Ids, true);
            return await GetEventsAsync(getRequest, cancellationToken)
                .ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            throw AnalyticsExceptionEx.WrapException(ex);
        }
    }

    public async Task<FindVerificationResponse> FindVerificationEventsAsync(FindVerificationEventsRequest eventsRequest, CancellationToken cancellationToken)
    {
        if (eventsRequest == null) throw new ArgumentNullException(nameof(eventsRequest));

        try
        {
            var httpRequest = ConvertRequest(eventsRequest);
            // Uses the alarm-event endpoint group, unlike the plain QrVerification group used by
            // FindEventsAsync.
            var httpResponse = await HttpService.QrVerificationAlarmEvents.FindEventsAsync(httpRequest, GetParameters(), cancellationToken).ConfigureAwait(false);

            return new FindVerificationResponse(httpResponse.Events);
        }
        catch (Exception ex)
        {
            throw AnalyticsExceptionEx.WrapException(ex);
        }
    }

    public async Task<VerificationAppearanceResponse> GetAlarmEventsAsync(GetVerificationEventsRequest request, CancellationToken cancellationToken)
    {
        if (request == null)
            throw new ArgumentNullException(nameof(request));

        try
        {
            var httpRequest = ConvertRequest(request);
            var httpResponse = await HttpService.QrVerificationAlarmEvents.GetEventsAsync(httpRequest, GetParameters(), cancellationToken).ConfigureAwait(false);

            // CreateEvents does the per-event mapping; any cast failure there is wrapped by the
            // catch below.
            return new VerificationAppearanceResponse(CreateEvents(httpResponse));
        }
        catch (Exception ex)
        {
            throw AnalyticsExceptionEx.WrapException(ex);
        }
    }

    /// <summary>
    /// Unlike the other queries, this one has no try/catch, so exceptions from the HTTP call reach
    /// the caller unwrapped.
    /// </summary>
    public async Task<AlarmConditionGroupsResponse> GetAlarmGroupsAsync(CancellationToken cancellationToken)
    {
        var groups = await HttpService.CodeAlarmConditions.ReadAllDescriptionsAsync(GetParameters(), cancellationToken)
            .ConfigureAwait(false);

        // Each description is copied field by field (id, name, description) into the client SDK
        // type.
        return new AlarmConditionGroupsResponse(groups.Select(x => new TelreRex.Client.SDK.AlarmConditionDescription(x.Id, x.Name, x.Description)).ToList());
    }

    /// <summary>
    /// Every result is marked Recognized. EventName is the runtime type name of the event, so
    /// subclasses report their own name. Scene is null when the event carries no stored image.
    /// </summary>
    private CodeAppearance Convert(CodeRecognizedEventBase recognizedEvent)
    {
        return new CodeAppearance()
        {
            ID = recognizedEvent.ID,
            StartTime = recognizedEvent.Timestamp,
            Code = recognizedEvent.Text,
            EventName = recognizedEvent.GetType().Name,
            RecognitionState = RecognitionStates.Recognized,
            SourceMarker = TypeConverters.ConvertMarker(recognizedEvent.ChannelUuid),
            ServerMarker = Server.Marker,
            Scene = recognizedEvent.StoredImage is not null
                ? VideoMessageFactory.CreateJpeg(recognizedEvent.StoredImage.Content)
                : null
        };
    }

    /// <summary>
    /// Each event is built with Marker.Empty as its first marker and this server's marker as its
    /// second, then cast. If the builder returns another type for an event, the cast throws
    /// InvalidCastException.
    /// </summary>
    private List<TelreRex.Client.SDK.QrVerificationAlarmEvent> CreateEvents(GetQrVerificationAlarmEventsResponse response) =>
        response.Events.Select(x => (TelreRex.Client.SDK.QrVerificationAlarmEvent)AnalyticsTypesBuilder.CreateEvent(x, Marker.Empty, Server.Marker)).ToList();

    /// <summary>
    /// Ids and the image flag are passed through unchanged.
    /// </summary>
    private static GetQrVerificationAlarmEventsRequest ConvertRequest(GetVerificationEventsRequest request) => new()
    {
        Events = request.Ids,
        WithImages = request.WithImages
    };

    private static FindQrVerificationEventsRequest ConvertRequest(TelreRex.Client.SDK.FindCodeEventsRequest request)
    {
        // The code text becomes filter rules through BuilderHelper. The time bounds are converted
        // with AsUnspecified, and each marker is converted on its own.
        var filters = BuilderHelper.ConvertToRule(request.Code);

        return new()
        {
            StartTime = request.StartTime.AsUnspecified(),
            EndTime = request.EndTime.AsUnspecified(),
            Markers = request.Markers.Select(x => TypeConverters.ConvertMarker(x)).ToList(),
            Filters = filters,
            Count = request.Count,
            OrderByDescending = request.OrderByDescending
        };
    }

    private static GetQrVerificationEventsRequest ConvertRequest(GetEventsRequest request) => new()
    {
        Events = request.Ids,
        WithImages = request.WithImages
    };

    /// <summary>
    /// Code and condition id lists are forwarded as given. Only the time bounds are converted, and
    /// no marker mapping happens here.
    /// </summary>
    private static FindQrVerificationAlarmEventsRequest ConvertRequest(FindVerificationEventsRequest request) => new()
    {
        CodesIds = request.CodesIds,
        ConditionsIds = request.ConditionsIds,
        StartTime = request.StartTime.AsUnspecified(),
        EndTime = request.EndTime.AsUnspecified(),
        Count = request.Count,
        OrderByDescending = request.OrderByDescending
    };
}
