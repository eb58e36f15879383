/*
 * Fetches and searches code alarm events by posting JSON requests to sub-routes under
 * "<base>/events" through the shared HttpMethods sender. Each operation comes as an obsolete
 * overload that takes RequestParameters on each call and a current one that uses the parameters
 * held by ApiBase. Plain fetches and lookups by cause event share the GetCodeAlarmEventsResponse
 * shape, while the free search returns FindAlarmEventsResponse.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.Http;

namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection;

public class CodeAlarmEventsApi : ApiBase
{
    private readonly HttpMethods _httpMethods;

    public CodeAlarmEventsApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
        : base(route, requestParameters, jsonSerializerSettings)
    {
        _httpMethods = httpMethods;
    }

    [Obsolete]
    public Task<GetCodeAlarmEventsResponse> GetEventsAsync(GetCodeAlarmEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        var route = $"{BaseRoute}/events";
        return _httpMethods.JsonPostAsync<GetCodeAlarmEventsRequest, GetCodeAlarmEventsResponse>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<FindAlarmEventsResponse> FindEventsAsync(FindCodeAlarmEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        var route = $"{BaseRoute}/events/find";
        // Returns the generic FindAlarmEventsResponse rather than a code-specific type, so callers
        // can handle it the same way as class-counting alarm searches.
        return _httpMethods.JsonPostAsync<FindCodeAlarmEventsRequest, FindAlarmEventsResponse>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<GetCodeAlarmEventsResponse> FindCodeAlarmEventsByCauseEventAsync(FindCodeAlarmEventsByCauseEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // Posts to "<base>/events/find_by_cause_events"; the reply is parsed as the same type
        // GetEventsAsync returns, so both can feed one handler.
        var route = $"{BaseRoute}/events/find_by_cause_events";
        return _httpMethods.JsonPostAsync<FindCodeAlarmEventsByCauseEventsRequest, GetCodeAlarmEventsResponse>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<GetCodeAlarmEventsResponse> GetEventsAsync(GetCodeAlarmEventsRequest request, CancellationToken cancellationToken)
    {
        // The base and sub-route are joined with a slash, so a base that ends in a slash would
        // produce a doubled one.
        var route = $"{BaseRoute}/events";
        return _httpMethods.JsonPostAsync<GetCodeAlarmEventsRequest, GetCodeAlarmEventsResponse>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<FindAlarmEventsResponse> FindEventsAsync(FindCodeAlarmEventsRequest request, CancellationToken cancellationToken)
    {
        var route = $"{BaseRoute}/events/find";
        return _httpMethods.JsonPostAsync<FindCodeAlarmEventsRequest, FindAlarmEventsResponse>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    /// <summary>
    /// Uses the same route and types as the obsolete overload, with the stored RequestParameters in
    /// place of a per-call argument.
    /// </summary>
    public Task<GetCodeAlarmEventsResponse> FindCodeAlarmEventsByCauseEventAsync(FindCodeAlarmEventsByCauseEventsRequest request, CancellationToken cancellationToken)
    {
        var route = $"{BaseRoute}/events/find_by_cause_events";
        return _httpMethods.JsonPostAsync<FindCodeAlarmEventsByCauseEventsRequest, GetCodeAlarmEventsResponse>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }
}
