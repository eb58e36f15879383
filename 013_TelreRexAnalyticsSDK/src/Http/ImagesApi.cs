/*
 * Client for an image route, built on ApiBase and on an HttpMethods instance that performs the
 * requests. Both calls reuse the route, RequestParameters and JsonSerializerSettings held by the
 * base class.
 */
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.HttpApi.ApiCollection;

namespace TelreRex.Analytics.SDK.Http;

public class ImagesApi : ApiBase
{
    private readonly HttpMethods _httpMethods;

    [PublicAPI]
    public ImagesApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
        : base(route, requestParameters, jsonSerializerSettings) => _httpMethods = httpMethods;

    /// <summary>
    /// Appends imageId directly to BaseRoute with no separator, so BaseRoute has to end with its
    /// own slash.
    /// </summary>
    [PublicAPI]
    public Task<EventData> GetAsync(string imageId, CancellationToken cancellationToken) =>
        _httpMethods.JsonGetAsync<EventData>(BaseRoute + imageId, RequestParameters, JsonSerializerSettings, cancellationToken);

    /// <summary>
    /// Unlike the id overload, this one posts the request as a JSON body to BaseRoute itself.
    /// </summary>
    [PublicAPI]
    public Task<GetImagesResponse> GetAsync(GetImagesRequest request, CancellationToken cancellationToken) =>
        _httpMethods.JsonPostWithThrowAsync<GetImagesRequest, GetImagesResponse>(request, BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
}
