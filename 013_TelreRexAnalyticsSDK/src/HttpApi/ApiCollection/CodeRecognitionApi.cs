/*
 * Reads, searches and edits recognized-code events under a base route fixed in the constructor,
 * sending every request as a JSON POST through the shared HttpMethods sender. As in the other API
 * classes, each operation has an obsolete overload with per-call RequestParameters and a current
 * one that uses the parameters stored by ApiBase.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.Http;

namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection;

public class CodeRecognitionApi : ApiBase
{
    private readonly HttpMethods _httpMethods;

    /// <summary>
    /// Takes no route argument: the base is always "api/code", so the three calls go to
    /// "api/code/events", "api/code/events/find" and "api/code/events/modify".
    /// </summary>
    public CodeRecognitionApi(JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
        : base("api/code", requestParameters, jsonSerializerSettings)
    {
        _httpMethods = httpMethods;
    }

    [Obsolete]
    public Task<GetCodeEventsResponse> GetCodeEventsAsync(GetCodeEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        var route = $"{BaseRoute}/events";
        return _httpMethods.JsonPostAsync<GetCodeEventsRequest, GetCodeEventsResponse>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<FindCodeEventsResponse> FindCodeEventsAsync(FindCodeEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        var route = $"{BaseRoute}/events/find";
        return _httpMethods.JsonPostAsync<FindCodeEventsRequest, FindCodeEventsResponse>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<CodeRecognizedEvent> ModifyCodeEventAsync(ModifyCodeEventRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // The edit is sent as a POST to a modify sub-route rather than as a PUT, and the server's
        // reply is parsed as a CodeRecognizedEvent.
        var route = $"{BaseRoute}/events/modify";
        return _httpMethods.JsonPostAsync<ModifyCodeEventRequest, CodeRecognizedEvent>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    /// <summary>
    /// Each current overload builds the same route as its obsolete twin; only the source of
    /// RequestParameters differs.
    /// </summary>
    public Task<GetCodeEventsResponse> GetCodeEventsAsync(GetCodeEventsRequest request, CancellationToken cancellationToken)
    {
        var route = $"{BaseRoute}/events";
        return _httpMethods.JsonPostAsync<GetCodeEventsRequest, GetCodeEventsResponse>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<FindCodeEventsResponse> FindCodeEventsAsync(FindCodeEventsRequest request, CancellationToken cancellationToken)
    {
        var route = $"{BaseRoute}/events/find";
        return _httpMethods.JsonPostAsync<FindCodeEventsRequest, FindCodeEventsResponse>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<CodeRecognizedEvent> ModifyCodeEventAsync(ModifyCodeEventRequest request, CancellationToken cancellationToken)
    {
        var route = $"{BaseRoute}/events/modify";
        return _httpMethods.JsonPostAsync<ModifyCodeEventRequest, CodeRecognizedEvent>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }
}
