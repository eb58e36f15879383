/*
 * Wraps the server information endpoints: reading and updating server info, license status and
 * reports, forcing a license check, and listing virtual tests along with their sample images. Each
 * method builds a path under BaseRoute and hands it to the shared HttpMethods instance. Reads use
 * GET, the info update uses PUT, and the forced license check is a body-less POST. The Obsolete
 * overloads take RequestParameters per call, while those in the region below use the ones ApiBase
 * stores from the constructor; the forced license check exists only in that second form.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

using TelreRex.Analytics.SDK.Http;



namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection;



public class ServerApi : ApiBase
{
    /// <summary>
    /// Transport helper given to the constructor; every request in the class goes through it.
    /// </summary>
    private readonly HttpMethods _httpMethods;

    public ServerApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
        : base(route, requestParameters, jsonSerializerSettings)
    {
        _httpMethods = httpMethods;
    }

    [Obsolete]
    public Task<ServerInfo> GetServerInfoAsync(RequestParameters parameters, CancellationToken cancellationToken, bool? needAppInfo = null)
    {
        // needAppInfo is added as a query string only when it has a value, and null leaves the
        // bare BaseRoute. With true the route becomes BaseRoute?needAppInfo=True, because the bool
        // is formatted by ToString and nameof supplies the key, so renaming the parameter changes
        // the key sent to the server.
        string route = BaseRoute;
        if (needAppInfo.HasValue)
            route += $"?{nameof(needAppInfo)}={needAppInfo}";
        return _httpMethods.JsonGetAsync<ServerInfo>(route, parameters, JsonSerializerSettings, cancellationToken);
    }
    
    [Obsolete]
    public Task<bool> UpdateServerInfoAsync(ServerInfo serverInfo, RequestParameters parameters, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/update";
        // Server info is written with PUT, and the caller gets back a bool rather than the stored
        // ServerInfo.
        return _httpMethods.JsonPutAsync(serverInfo, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<LicenseInfo> GetServerLicenseInfoAsync(RequestParameters parameters, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/license";
        return _httpMethods.JsonGetAsync<LicenseInfo>(route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<LicenseCheckingInfo> GetServerLicenseCheckingInfoAsync(RequestParameters parameters, CancellationToken cancellationToken)
    {
        // The license report sits one level below the license route, at BaseRoute/license/report,
        // and is read as LicenseCheckingInfo.
        string route = $"{BaseRoute}/license/report";
        return _httpMethods.JsonGetAsync<LicenseCheckingInfo>(route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public async Task<IReadOnlyList<VirtualTestInfo>> GetServerVirtualTestsAsync(RequestParameters parameters, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/virtualTests";
        // The await is needed because the response is read as VirtualTestInfo[], and
        // Task<VirtualTestInfo[]> does not convert to Task<IReadOnlyList<VirtualTestInfo>>, while
        // the awaited array does convert to the list interface.
        return await _httpMethods.JsonGetAsync<VirtualTestInfo[]>(route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<VirtualTestSampleImage> GetVirtualTestSampleAsync(string testId, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // testId becomes the path segment between virtualTests and sample; an id of abc gives
        // BaseRoute/virtualTests/abc/sample.
        string route = $"{BaseRoute}/virtualTests/{testId}/sample";
        return _httpMethods.JsonGetAsync<VirtualTestSampleImage>(route, parameters, JsonSerializerSettings, cancellationToken);
    }

    #region without parameters

    public Task<ServerInfo> GetServerInfoAsync(CancellationToken cancellationToken, bool? needAppInfo = null)
    {
        // Builds the same optional needAppInfo query as the Obsolete overload, but sends it with
        // the stored RequestParameters.
        string route = BaseRoute;
        if (needAppInfo.HasValue)
            route += $"?{nameof(needAppInfo)}={needAppInfo}";
        return _httpMethods.JsonGetAsync<ServerInfo>(route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<bool> UpdateServerInfoAsync(ServerInfo serverInfo, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/update";
        return _httpMethods.JsonPutAsync(serverInfo, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<LicenseInfo> GetServerLicenseInfoAsync(CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/license";
        return _httpMethods.JsonGetAsync<LicenseInfo>(route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<LicenseCheckingInfo> GetServerLicenseCheckingInfoAsync(CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/license/report";
        return _httpMethods.JsonGetAsync<LicenseCheckingInfo>(route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<bool> ForceLicenseCheckAsync(CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/license/forceCheck";
        // Posts to BaseRoute/license/forceCheck with no body and no serializer settings, and the
        // bool comes straight from PostAsync.
        return _httpMethods.PostAsync(route, RequestParameters, cancellationToken);
    }

    public async Task<IReadOnlyList<VirtualTestInfo>> GetServerVirtualTestsAsync(CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/virtualTests";
        // Awaits for the same reason as the Obsolete overload: the array result has to be
        // converted to IReadOnlyList after the task completes.
        return await _httpMethods.JsonGetAsync<VirtualTestInfo[]>(route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<VirtualTestSampleImage> GetVirtualTestSampleAsync(string testId, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/virtualTests/{testId}/sample";
        // Same per-test sample route as above, using the stored parameters.
        return _httpMethods.JsonGetAsync<VirtualTestSampleImage>(route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    #endregion
}
