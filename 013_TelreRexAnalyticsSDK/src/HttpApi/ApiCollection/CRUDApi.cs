/*
 * Wraps a REST resource at one base route with typed create, read, update and delete calls. Each
 * call becomes a single request through the shared HttpMethods instance, using the serializer
 * settings kept by ApiBase. Every operation exists twice: an obsolete overload that takes
 * RequestParameters on each call, and a current one that uses the RequestParameters given to the
 * constructor. Ids are appended straight to the base route, and reading several entities posts the
 * id list instead of sending a GET.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.Http;

namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection;

public class CRUDApi<TEntity, TEntityDescription> : ApiBase
{
    /// <summary>
    /// Passed in by the constructor; apart from what ApiBase keeps, this class holds no other
    /// state.
    /// </summary>
    private readonly HttpMethods _httpMethods;

    public CRUDApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
    : base(route, requestParameters, jsonSerializerSettings)
    {
        _httpMethods = httpMethods;
    }

    [Obsolete]
    public async Task<IReadOnlyList<TEntityDescription>> ReadAllDescriptionsAsync(RequestParameters parameters, CancellationToken cancellationToken)
    {
        return await _httpMethods.JsonGetAsync<IReadOnlyList<TEntityDescription>>(BaseRoute, parameters, JsonSerializerSettings, cancellationToken).ConfigureAwait(false);
    }

    [Obsolete]
    public Task<TEntity> ReadAsync(string id, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // The id follows the base route with no separator, so a route of "api/zones/" and id "7"
        // gives "api/zones/7"; a route without a trailing slash would run the two together.
        return _httpMethods.JsonGetAsync<TEntity>($"{BaseRoute}{id}", parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<IReadOnlyList<TEntity>> ReadAsync(IReadOnlyList<string> ids, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // The ids travel as the JSON body of a POST to the "list" sub-route, so they are not
        // placed in the URL.
        return _httpMethods.JsonPostAsync<IReadOnlyList<string>, IReadOnlyList<TEntity>>(ids, $"{BaseRoute}list", parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<TEntity> CreateAsync(TEntity entity, RequestParameters parameters, CancellationToken cancellationToken)
    {
        return _httpMethods.JsonPostAsync<TEntity, TEntity>(entity, BaseRoute, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<bool> UpdateAsync(string id, TEntity entity, RequestParameters parameters, CancellationToken cancellationToken)
    {
        return _httpMethods.JsonPutAsync(entity, $"{BaseRoute}{id}", parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<bool> DeleteAsync(string id, RequestParameters parameters, CancellationToken cancellationToken)
    {
        return _httpMethods.HttpDeleteAsync($"{BaseRoute}{id}", parameters, JsonSerializerSettings, cancellationToken);
    }


    /// <summary>
    /// The current overloads from here on mirror the obsolete ones above route for route and differ
    /// only in using the stored RequestParameters.
    /// </summary>
    public async Task<IReadOnlyList<TEntityDescription>> ReadAllDescriptionsAsync(CancellationToken cancellationToken)
    {
        return await _httpMethods.JsonGetAsync<IReadOnlyList<TEntityDescription>>(BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken).ConfigureAwait(false);
    }

    public Task<TEntity> ReadAsync(string id, CancellationToken cancellationToken)
    {
        return _httpMethods.JsonGetAsync<TEntity>($"{BaseRoute}{id}", RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<IReadOnlyList<TEntity>> ReadAsync(IReadOnlyList<string> ids, CancellationToken cancellationToken)
    {
        return _httpMethods.JsonPostAsync<IReadOnlyList<string>, IReadOnlyList<TEntity>>(ids, $"{BaseRoute}list", RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<TEntity> CreateAsync(TEntity entity, CancellationToken cancellationToken)
    {
        return _httpMethods.JsonPostAsync<TEntity, TEntity>(entity, BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<bool> UpdateAsync(string id, TEntity entity, CancellationToken cancellationToken)
    {
        // Sends the entity as a PUT to the same id-based route that ReadAsync and DeleteAsync use;
        // the bool comes straight from JsonPutAsync.
        return _httpMethods.JsonPutAsync(entity, $"{BaseRoute}{id}", RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<bool> DeleteAsync(string id, CancellationToken cancellationToken)
    {
        return _httpMethods.HttpDeleteAsync($"{BaseRoute}{id}", RequestParameters, JsonSerializerSettings, cancellationToken);
    }
}
