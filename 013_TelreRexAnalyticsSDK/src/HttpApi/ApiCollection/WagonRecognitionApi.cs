/*
 * Wraps the wagon number recognition endpoints as typed async POST calls through the shared
 * HttpMethods instance. There are three of them: fetching events at BaseRoute itself, searching
 * under /find, and changing a recognized event under /modify. Each appears once marked Obsolete
 * with RequestParameters per call, and once in the region below using the RequestParameters that
 * ApiBase keeps from the constructor.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

using TelreRex.Analytics.SDK.Http;



namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection;



public class WagonRecognitionApi : ApiBase
{
    /// <summary>
    /// Transport helper supplied by the caller; every wagon request is sent through it.
    /// </summary>
    private readonly HttpMethods _httpMethods;

    public WagonRecognitionApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
        : base(route, requestParameters, jsonSerializerSettings)
    {
        _httpMethods = httpMethods;
    }

    [Obsolete]
    public Task<GetWagonEventsResponse> GetWagonEventsAsync(GetWagonEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // Event retrieval posts to BaseRoute itself, so the request travels in the body even
        // though the call only reads data.
        return _httpMethods.JsonPostAsync<GetWagonEventsRequest, GetWagonEventsResponse>(request, BaseRoute, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<FindWagonEventsResponse> FindWagonEventsAsync(FindWagonEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/find";
        // Searching goes to BaseRoute/find and returns FindWagonEventsResponse, a different type
        // from the plain fetch.
        return _httpMethods.JsonPostAsync<FindWagonEventsRequest, FindWagonEventsResponse>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<WagonNumberRecognizedEvent> ModifyWagonEventAsync(ModifyWagonEventRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/modify";
        // Modifying an event answers with a WagonNumberRecognizedEvent read from the response,
        // rather than a bool.
        return _httpMethods.JsonPostAsync<ModifyWagonEventRequest, WagonNumberRecognizedEvent>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    #region without parameters

    public Task<GetWagonEventsResponse> GetWagonEventsAsync(GetWagonEventsRequest request, CancellationToken cancellationToken)
    {
        // Same POST to BaseRoute as the Obsolete overload, sent with the stored RequestParameters.
        return _httpMethods.JsonPostAsync<GetWagonEventsRequest, GetWagonEventsResponse>(request, BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<FindWagonEventsResponse> FindWagonEventsAsync(FindWagonEventsRequest request, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/find";
        // Same /find search as above, using the parameters kept since construction.
        return _httpMethods.JsonPostAsync<FindWagonEventsRequest, FindWagonEventsResponse>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<WagonNumberRecognizedEvent> ModifyWagonEventAsync(ModifyWagonEventRequest request, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/modify";
        // Same /modify call as the Obsolete overload, with the stored parameters in place of a
        // per-call argument.
        return _httpMethods.JsonPostAsync<ModifyWagonEventRequest, WagonNumberRecognizedEvent>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    #endregion
}
