/*
 * Wraps the parking endpoints of the analytics HTTP API as typed async calls. Each method builds a
 * path under BaseRoute and passes it to the shared HttpMethods instance, along with the request
 * object, request parameters and JSON serializer settings, then returns that task without awaiting
 * it. Methods come in pairs: the Obsolete overloads take a RequestParameters argument on every
 * call, while those in the region below reuse the RequestParameters given to the constructor and
 * kept by ApiBase. Event queries, group changes and opening or closing parking all go over POST;
 * listing groups is the one GET.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

using TelreRex.Analytics.SDK.Http;

using System.Collections.Generic;



namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection;



/// <summary>
/// Keeps no state of its own beyond what the constructor sets, so transport and serialization are
/// entirely up to HttpMethods.
/// </summary>
public class ParkingApi : ApiBase
{
    /// <summary>
    /// Transport helper supplied by the caller; every endpoint method in the class sends through
    /// it.
    /// </summary>
    private readonly HttpMethods _httpMethods;

    /// <summary>
    /// Parameters arrive in a different order than ApiBase takes them, which is route, then
    /// requestParameters, then jsonSerializerSettings; the settings and default parameters stored
    /// there are what the overloads without a RequestParameters argument use.
    /// </summary>
    public ParkingApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods) : base(route, requestParameters, jsonSerializerSettings)
    {
        _httpMethods = httpMethods;
    }

    [Obsolete]
    public Task<FindParkingResponse> FindParkingEventsAsync(FindParkingRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // With BaseRoute set to, say, api/parking, this posts to api/parking/events/find, a
        // separate endpoint from the plain events route below, with its own request and response
        // types.
        string route = $"{BaseRoute}/events/find";
        return _httpMethods.JsonPostAsync<FindParkingRequest, FindParkingResponse>(request, route, parameters,
            JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<GetParkingResponse> GetParkingEventsAsync(GetParkingRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // Fetches events by posting the request body to BaseRoute/events and reading a
        // GetParkingResponse back.
        string route = $"{BaseRoute}/events";
        return _httpMethods.JsonPostAsync<GetParkingRequest, GetParkingResponse>(request, route, parameters,
            JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<IReadOnlyList<ParkingGroup>> GetAllParkingGroupsAsync(RequestParameters parameters, CancellationToken cancellationToken)
    {
        // The only GET in the class; there is no request body, and the reply is deserialized
        // straight into a read-only list of ParkingGroup.
        string route = $"{BaseRoute}/group";
        return _httpMethods.JsonGetAsync<IReadOnlyList<ParkingGroup>>(route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<ParkingGroup> AddParkingGroupAsync(AddParkingGroup request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // Adding a group answers with a ParkingGroup read from the response, the same type the
        // modify call returns.
        string route = $"{BaseRoute}/group/add";
        return _httpMethods.JsonPostAsync<AddParkingGroup, ParkingGroup>(request, route, parameters,
            JsonSerializerSettings, cancellationToken);
    }
    
    [Obsolete]
    public Task<ParkingGroup> EditParkingGroupAsync(ModifyParkingGroup request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // Posts the modified group to BaseRoute/group/modify and reads back a ParkingGroup.
        string route = $"{BaseRoute}/group/modify";
        return _httpMethods.JsonPostAsync<ModifyParkingGroup, ParkingGroup>(request, route, parameters, 
            JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<bool> DeleteParkingGroupAsync(DeleteRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/group/delete";
        // No type arguments are written, so the compiler picks whichever JsonPostAsync overload
        // accepts a DeleteRequest and yields Task<bool>; the caller gets a flag, not a
        // deserialized group.
        return _httpMethods.JsonPostAsync(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<ParkingEvent> OpenParkingAsync(OpenParkingRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/open";
        // Opening goes through JsonPostWithThrowAsync, unlike closing and every other call in the
        // class, so its failure handling follows that method rather than JsonPostAsync; the paired
        // overload below uses the same call and should stay in step.
        return _httpMethods.JsonPostWithThrowAsync<OpenParkingRequest, ParkingEvent>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }
    
    [Obsolete]
    public Task<ParkingEvent> CloseParkingAsync(CloseParkingRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/close";
        // Closing one parking session posts to BaseRoute/close and reads back a single
        // ParkingEvent.
        return _httpMethods.JsonPostAsync<CloseParkingRequest, ParkingEvent>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<IReadOnlyList<ParkingEvent>> CloseAllParkingAsync(CloseAllParkingRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/closeall";
        // Closing all sessions answers with a list of ParkingEvent rather than a single event.
        return _httpMethods.JsonPostAsync<CloseAllParkingRequest, IReadOnlyList<ParkingEvent>>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<IReadOnlyList<ParkingEvent>> GetActiveParkingAsync(GetActiveParkingRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/active";
        // Active sessions are queried with a POST body, not a GET, and come back as a read-only
        // list.
        return _httpMethods.JsonPostAsync<GetActiveParkingRequest, IReadOnlyList<ParkingEvent>>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    #region without parameters

    /// <summary>
    /// Same endpoint as the Obsolete overload above, but the parameters come from the
    /// RequestParameters property set at construction, so a single call cannot override them.
    /// </summary>
    public Task<FindParkingResponse> FindParkingEventsAsync(FindParkingRequest request, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/events/find";
        return _httpMethods.JsonPostAsync<FindParkingRequest, FindParkingResponse>(request, route, RequestParameters,
            JsonSerializerSettings, cancellationToken);
    }

    public Task<GetParkingResponse> GetParkingEventsAsync(GetParkingRequest request, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/events";
        return _httpMethods.JsonPostAsync<GetParkingRequest, GetParkingResponse>(request, route, RequestParameters,
            JsonSerializerSettings, cancellationToken);
    }

    /// <summary>
    /// Same GET as above, sent with the stored RequestParameters.
    /// </summary>
    public Task<IReadOnlyList<ParkingGroup>> GetAllParkingGroupsAsync(CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/group";
        return _httpMethods.JsonGetAsync<IReadOnlyList<ParkingGroup>>(route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<ParkingGroup> AddParkingGroupAsync(AddParkingGroup request, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/group/add";
        return _httpMethods.JsonPostAsync<AddParkingGroup, ParkingGroup>(request, route, RequestParameters,
            JsonSerializerSettings, cancellationToken);
    }
    
    public Task<ParkingGroup> EditParkingGroupAsync(ModifyParkingGroup request, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/group/modify";
        return _httpMethods.JsonPostAsync<ModifyParkingGroup, ParkingGroup>(request, route, RequestParameters, 
            JsonSerializerSettings, cancellationToken);
    }

    /// <summary>
    /// Resolves to the same bool-returning JsonPostAsync overload as the Obsolete delete above.
    /// </summary>
    public Task<bool> DeleteParkingGroupAsync(DeleteRequest request, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/group/delete";
        return _httpMethods.JsonPostAsync(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<ParkingEvent> OpenParkingAsync(OpenParkingRequest request, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/open";
        // Keeps the JsonPostWithThrowAsync path of the Obsolete open call; only the source of the
        // parameters differs.
        return _httpMethods.JsonPostWithThrowAsync<OpenParkingRequest, ParkingEvent>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }
    
    public Task<ParkingEvent> CloseParkingAsync(CloseParkingRequest request, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/close";
        return _httpMethods.JsonPostAsync<CloseParkingRequest, ParkingEvent>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    /// <summary>
    /// Posts to BaseRoute/closeall with the stored parameters and returns the list of closed
    /// events.
    /// </summary>
    public Task<IReadOnlyList<ParkingEvent>> CloseAllParkingAsync(CloseAllParkingRequest request, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/closeall";
        return _httpMethods.JsonPostAsync<CloseAllParkingRequest, IReadOnlyList<ParkingEvent>>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<IReadOnlyList<ParkingEvent>> GetActiveParkingAsync(GetActiveParkingRequest request, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/active";
        // Last of the parameterless overloads; like the others it differs from its Obsolete twin
        // only in using the stored RequestParameters.
        return _httpMethods.JsonPostAsync<GetActiveParkingRequest, IReadOnlyList<ParkingEvent>>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    #endregion
}
