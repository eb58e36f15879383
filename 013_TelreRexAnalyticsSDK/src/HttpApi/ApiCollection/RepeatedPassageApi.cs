/*
 * Wraps the repeated-passage endpoint, which returns events for passages that exceeded a limit, as
 * one typed async POST through the shared HttpMethods instance. Its base route is fixed in the
 * constructor rather than passed in. Like its sibling classes, it offers an Obsolete overload with
 * per-call RequestParameters and one that uses the stored parameters.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

using TelreRex.Analytics.SDK.Http;



namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection;



public class RepeatedPassageApi : ApiBase
{
    private readonly HttpMethods _httpMethods;

    /// <summary>
    /// Unlike its sibling classes it takes no route: the base route is fixed to api/auto/repeated,
    /// so only the serializer settings, default parameters and transport differ between instances.
    /// </summary>
    public RepeatedPassageApi(JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
        : base("api/auto/repeated", requestParameters, jsonSerializerSettings)
    {
        _httpMethods = httpMethods;
    }

    [Obsolete]
    public Task<GetPassageExceededEventsResponse> GetPassageExceededEventsAsync(GetTracesRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // Resolves to api/auto/repeated/events; the request is sent as a GetTracesRequest even
        // though the response describes exceeded-passage events.
        string route = $"{BaseRoute}/events";
        return _httpMethods.JsonPostAsync<GetTracesRequest, GetPassageExceededEventsResponse>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    #region without parameters

    public Task<GetPassageExceededEventsResponse> GetPassageExceededEventsAsync(GetTracesRequest request, CancellationToken cancellationToken)
    {
        // Same endpoint as above, using the RequestParameters stored at construction.
        string route = $"{BaseRoute}/events";
        return _httpMethods.JsonPostAsync<GetTracesRequest, GetPassageExceededEventsResponse>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    #endregion
}
