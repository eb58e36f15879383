/*
 * Reads server health over GET through the shared HttpMethods instance. Overall status comes from
 * BaseRoute itself, and performance figures come from BaseRoute/performance. The Obsolete
 * overloads take RequestParameters per call, and those in the region below use the parameters
 * stored by ApiBase. Each status call is offered both with and without a Version argument.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

using TelreRex.Analytics.SDK.Http;



namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection;



public class StatusApi : ApiBase
{
    /// <summary>
    /// Transport helper supplied by the caller and used for every status request.
    /// </summary>
    private readonly HttpMethods _httpMethods;

    public StatusApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
        : base(route, requestParameters, jsonSerializerSettings)
    {
        _httpMethods = httpMethods;
    }

    [Obsolete]
    public async Task<ServerStatus> GetServerStatusAsync(RequestParameters parameters, Version apiVersion, CancellationToken cancellationToken)
    {
        // Reads ServerStatus with a GET on BaseRoute itself; the await only unwraps the task, and
        // the value is returned unchanged.
        return await _httpMethods.JsonGetAsync<ServerStatus>(BaseRoute, parameters, JsonSerializerSettings, cancellationToken);
    }
    
    [Obsolete]
    public async Task<ServerStatus> GetServerStatusAsync(RequestParameters parameters, CancellationToken cancellationToken)
    {
        // Sends the same GET on BaseRoute as the overload above, taking the parameters given on
        // this call.
        return await _httpMethods.JsonGetAsync<ServerStatus>(BaseRoute, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<PerformanceStatus> GetPerformanceStatusAsync(RequestParameters parameters, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/performance";
        // Performance data comes from a sub-route and is deserialized into PerformanceStatus.
        return _httpMethods.JsonGetAsync<PerformanceStatus>(route, parameters, JsonSerializerSettings, cancellationToken);
    }

    #region without parameters

    public async Task<ServerStatus> GetServerStatusAsync(Version apiVersion, CancellationToken cancellationToken)
    {
        // Same GET on BaseRoute, sent with the RequestParameters stored at construction.
        return await _httpMethods.JsonGetAsync<ServerStatus>(BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
    }
    
    public async Task<ServerStatus> GetServerStatusAsync(CancellationToken cancellationToken)
    {
        return await _httpMethods.JsonGetAsync<ServerStatus>(BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<PerformanceStatus> GetPerformanceStatusAsync(CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/performance";
        // Same performance route as the Obsolete overload, sent with the stored parameters.
        return _httpMethods.JsonGetAsync<PerformanceStatus>(route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    #endregion
}
