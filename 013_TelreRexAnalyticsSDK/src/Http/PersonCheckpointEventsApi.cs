/*
 * Extends SimpleCrudApi for checkpoint schedules with two session-level calls: a search over
 * checkpoint sessions and an update of one event within a session. Both calls build their route
 * from BaseRoute and send JSON through HttpMethods, using the base class's parameters and
 * serializer settings.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK.HttpApi.ApiCollection;

namespace TelreRex.Analytics.SDK.Http;

public class PersonCheckpointEventsApi : SimpleCrudApi<CheckpointScheduleRequest, CheckpointScheduleResponse>
{
    private readonly HttpMethods _httpMethods;

    [PublicAPI]
    public PersonCheckpointEventsApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
        : base(route, jsonSerializerSettings, requestParameters, httpMethods) => _httpMethods = httpMethods;

    [PublicAPI]
    public Task<GetPersonCheckpointsSessionsResponse> FindAllPersonCheckpoints(FindPersonCheckpointsSessionsRequest request, CancellationToken cancellationToken)
    {
        // With a BaseRoute of "checkpoints/", the route becomes "checkpoints/sessions/find". The
        // search is a POST, so the filter travels in the body.
        var route = $"{BaseRoute}sessions/find";
        return _httpMethods.JsonPostWithThrowAsync<FindPersonCheckpointsSessionsRequest, GetPersonCheckpointsSessionsResponse>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    [PublicAPI]
    public Task<bool> UpdateEvent(string sessionID, string eventID, ModifyPersonCheckpointRequest request, CancellationToken cancellationToken)
    {
        // Both ids are inserted as given; for example, session "s1" and event "e2" yield
        // "{BaseRoute}sessions/s1/events/e2", sent as a PUT.
        var route = $"{BaseRoute}sessions/{sessionID}/events/{eventID}";
        return _httpMethods.JsonPutAsync<ModifyPersonCheckpointRequest, bool>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }
}
