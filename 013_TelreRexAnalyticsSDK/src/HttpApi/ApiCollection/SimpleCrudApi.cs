/*
 * Offers create, list, update and delete over one base route, with separate request and response
 * types so that what is sent can differ from what comes back. Calls go through the shared
 * HttpMethods sender using the RequestParameters and serializer settings stored by ApiBase. There
 * is no read of a single entity.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.Http;

namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection;

public class SimpleCrudApi<TRequest, TResponse> : ApiBase
{
    private readonly HttpMethods _httpMethods;

    public SimpleCrudApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
        : base(route, requestParameters, jsonSerializerSettings)
    {
        _httpMethods = httpMethods;
    }

    public Task<TResponse> CreateAsync(TRequest entity, CancellationToken cancellationToken)
    {
        return _httpMethods.JsonPostAsync<TRequest, TResponse>(entity, BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<IReadOnlyList<TResponse>> ReadAllAsync(CancellationToken cancellationToken)
    {
        return _httpMethods.JsonGetAsync<IReadOnlyList<TResponse>>(BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<bool> UpdateAsync(string id, TRequest entity, CancellationToken cancellationToken)
    {
        // The id is appended with no separator, so the base route needs a trailing slash, as in
        // CRUDApi.
        return _httpMethods.JsonPutAsync(entity, $"{BaseRoute}{id}", RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<bool> DeleteAsync(string id, CancellationToken cancellationToken)
    {
        return _httpMethods.HttpDeleteAsync($"{BaseRoute}{id}", RequestParameters, JsonSerializerSettings, cancellationToken);
    }
}
