/*
 * Queries class-counting notify and alarm events by posting request objects as JSON to sub-routes
 * of one base route and deserializing the typed response. Each query has an obsolete overload with
 * per-call RequestParameters and a current one that uses those stored by ApiBase, and both build
 * the same route. The alarm search returns FindAlarmEventsResponse, which is also the type the
 * code alarm search in CodeAlarmEventsApi returns.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.Http;

namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection;

public class ClassCountingEventsApi : ApiBase
{
    private readonly HttpMethods _httpMethods;

    public ClassCountingEventsApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
        : base(route, requestParameters, jsonSerializerSettings)
    {
        _httpMethods = httpMethods;
    }

    [Obsolete]
    public Task<GetClassCountingNotifyEventsResponse> GetClassCountingNotifyEventsAsync(GetClassCountingNotifyEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // The sub-route is joined with a slash, unlike in CRUDApi and EventsApi, so a base route
        // that already ends in a slash would produce a doubled one; a base of "api/counting" gives
        // "api/counting/notify".
        var route = $"{BaseRoute}/notify";
        return _httpMethods.JsonPostAsync<GetClassCountingNotifyEventsRequest, GetClassCountingNotifyEventsResponse>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<GetClassCountingAlarmEventsResponse> GetClassCountingAlarmEventsAsync(GetClassCountingAlarmEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        var route = $"{BaseRoute}/alarm";
        return _httpMethods.JsonPostAsync<GetClassCountingAlarmEventsRequest, GetClassCountingAlarmEventsResponse>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<FindAlarmEventsResponse> FindClassCountingAlarmEventsAsync(FindClassCountingAlarmEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // The search is nested under the alarm sub-route, so with a base of "api/counting" it goes
        // to "api/counting/alarm/find".
        var route = $"{BaseRoute}/alarm/find";
        return _httpMethods.JsonPostAsync<FindClassCountingAlarmEventsRequest, FindAlarmEventsResponse>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    /// <summary>
    /// All reads here are POSTs, because each query is carried as a JSON body rather than in the
    /// URL.
    /// </summary>
    public Task<GetClassCountingNotifyEventsResponse> GetClassCountingNotifyEventsAsync(GetClassCountingNotifyEventsRequest request, CancellationToken cancellationToken)
    {
        var route = $"{BaseRoute}/notify";
        return _httpMethods.JsonPostAsync<GetClassCountingNotifyEventsRequest, GetClassCountingNotifyEventsResponse>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<GetClassCountingAlarmEventsResponse> GetClassCountingAlarmEventsAsync(GetClassCountingAlarmEventsRequest request, CancellationToken cancellationToken)
    {
        var route = $"{BaseRoute}/alarm";
        return _httpMethods.JsonPostAsync<GetClassCountingAlarmEventsRequest, GetClassCountingAlarmEventsResponse>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<FindAlarmEventsResponse> FindClassCountingAlarmEventsAsync(FindClassCountingAlarmEventsRequest request, CancellationToken cancellationToken)
    {
        var route = $"{BaseRoute}/alarm/find";
        return _httpMethods.JsonPostAsync<FindClassCountingAlarmEventsRequest, FindAlarmEventsResponse>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }
}
