/*
 * Wraps the storage settings endpoints: checking a storage connection, and reading and writing the
 * storage settings. Every call goes through the shared HttpMethods instance with the class's JSON
 * serializer settings. Reads and writes share BaseRoute as their endpoint and differ only in HTTP
 * verb, while the connection check uses BaseRoute/check. The Obsolete overloads take
 * RequestParameters per call, and those in the region below use the ones ApiBase stores from the
 * constructor.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

using TelreRex.Analytics.SDK.Http;



namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection;



public class StorageApi : ApiBase
{
    /// <summary>
    /// Transport helper given to the constructor; all storage calls go through it.
    /// </summary>
    private readonly HttpMethods _httpMethods;

    public StorageApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
        : base(route, requestParameters, jsonSerializerSettings)
    {
        _httpMethods = httpMethods;
    }

    [Obsolete]
    public Task<Exception> CheckStorageConnectionAsync(StorageConnectionCheckSettings storageConnectionSettings, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // The connection check is a PUT to BaseRoute/check, and its result type is Exception, read
        // from the response like any other JSON payload.
        string route = $"{BaseRoute}/check";
        return _httpMethods.JsonPutAsync<StorageConnectionCheckSettings, Exception>(storageConnectionSettings, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<StorageSettings> GetStorageSettingsAsync(RequestParameters parameters, CancellationToken cancellationToken)
    {
        // Settings are read and written at the same BaseRoute, with GET for reads and PUT for
        // writes.
        return _httpMethods.JsonGetAsync<StorageSettings>(BaseRoute, parameters, JsonSerializerSettings, cancellationToken);
    }
    
    [Obsolete]
    public Task<bool> UpdateStorageSettingsAsync(StorageSettings storageSettings, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // The update reports only a bool, so a caller who needs the stored settings must read them
        // again with GetStorageSettingsAsync.
        return _httpMethods.JsonPutAsync(storageSettings, BaseRoute, parameters, JsonSerializerSettings, cancellationToken);
    }

    #region without parameters

    public Task<Exception> CheckStorageConnectionAsync(StorageConnectionCheckSettings storageConnectionSettings, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/check";
        // Same PUT to BaseRoute/check as above, sent with the stored RequestParameters.
        return _httpMethods.JsonPutAsync<StorageConnectionCheckSettings, Exception>(storageConnectionSettings, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<StorageSettings> GetStorageSettingsAsync(CancellationToken cancellationToken)
    {
        // Same GET on BaseRoute, using the parameters kept since construction.
        return _httpMethods.JsonGetAsync<StorageSettings>(BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<bool> UpdateStorageSettingsAsync(StorageSettings storageSettings, CancellationToken cancellationToken)
    {
        // Same PUT on BaseRoute as the Obsolete overload, with the stored parameters.
        return _httpMethods.JsonPutAsync(storageSettings, BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    #endregion
}
