/*
 * Exposes the QR verification alarm event endpoints as typed async calls that post a request
 * object through the shared HttpMethods instance and return its task directly. Three operations
 * are offered: fetching events at BaseRoute itself, searching under /find, and looking up alarms
 * by their cause events under /find_by_cause_events. Each one appears twice: once marked Obsolete
 * with a RequestParameters argument per call, and once in the region below using the
 * RequestParameters that ApiBase stores at construction.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

using TelreRex.Analytics.SDK.Http;




namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection;



public class QrVerificationAlarmEventsApi : ApiBase
{
    /// <summary>
    /// Transport helper shared with the caller; all three endpoints send through it.
    /// </summary>
    private readonly HttpMethods _httpMethods;

    /// <summary>
    /// The route given here becomes BaseRoute, the root that every endpoint in the class extends.
    /// </summary>
    public QrVerificationAlarmEventsApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
        : base(route, requestParameters, jsonSerializerSettings)
    {
        _httpMethods = httpMethods;
    }

    [Obsolete]
    public Task<GetQrVerificationAlarmEventsResponse> GetEventsAsync(GetQrVerificationAlarmEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // Posts to BaseRoute with no suffix, so whatever route the constructor received is itself
        // the endpoint for plain event retrieval.
        return _httpMethods.JsonPostAsync<GetQrVerificationAlarmEventsRequest, GetQrVerificationAlarmEventsResponse>(request, BaseRoute, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<FindAlarmEventsResponse> FindEventsAsync(FindQrVerificationAlarmEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // The search goes to BaseRoute/find and answers with a FindAlarmEventsResponse rather than
        // the QR-specific response type.
        string route = $"{BaseRoute}/find";
        return _httpMethods.JsonPostAsync<FindQrVerificationAlarmEventsRequest, FindAlarmEventsResponse>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<GetQrVerificationAlarmEventsResponse> FindCodeAlarmEventsByCauseEventAsync(FindQrVerificationAlarmEventsByCauseEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // The by-cause lookup answers with the same response type as GetEventsAsync, not
        // FindAlarmEventsResponse, so its result is handled like a plain event fetch.
        string route = $"{BaseRoute}/find_by_cause_events";
        return _httpMethods.JsonPostAsync<FindQrVerificationAlarmEventsByCauseEventsRequest, GetQrVerificationAlarmEventsResponse>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    #region without parameters

    /// <summary>
    /// Same request as the Obsolete overload above, but it uses the constructor's RequestParameters
    /// instead of a per-call argument.
    /// </summary>
    public Task<GetQrVerificationAlarmEventsResponse> GetEventsAsync(GetQrVerificationAlarmEventsRequest request, CancellationToken cancellationToken)
    {
        return _httpMethods.JsonPostAsync<GetQrVerificationAlarmEventsRequest, GetQrVerificationAlarmEventsResponse>(request, BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<FindAlarmEventsResponse> FindEventsAsync(FindQrVerificationAlarmEventsRequest request, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/find";
        return _httpMethods.JsonPostAsync<FindQrVerificationAlarmEventsRequest, FindAlarmEventsResponse>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<GetQrVerificationAlarmEventsResponse> FindCodeAlarmEventsByCauseEventAsync(FindQrVerificationAlarmEventsByCauseEventsRequest request, CancellationToken cancellationToken)
    {
        // The path keeps its underscores exactly as written, find_by_cause_events, under
        // BaseRoute.
        string route = $"{BaseRoute}/find_by_cause_events";
        return _httpMethods.JsonPostAsync<FindQrVerificationAlarmEventsByCauseEventsRequest, GetQrVerificationAlarmEventsResponse>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    #endregion
}
