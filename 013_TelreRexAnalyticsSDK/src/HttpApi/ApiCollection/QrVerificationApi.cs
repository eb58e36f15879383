/*
 * Wraps the QR verification event endpoints as typed async calls. Each call posts a request object
 * through the shared HttpMethods instance, using either BaseRoute itself to fetch events or
 * BaseRoute/find to search them. The Obsolete overloads take RequestParameters per call; those in
 * the region below reuse the ones ApiBase stores from the constructor.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

using TelreRex.Analytics.SDK.Http;




namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection;



public class QrVerificationApi : ApiBase
{
    /// <summary>
    /// Transport helper supplied at construction and used by every method here.
    /// </summary>
    private readonly HttpMethods _httpMethods;

    public QrVerificationApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
        : base(route, requestParameters, jsonSerializerSettings)
    {
        _httpMethods = httpMethods;
    }

    [Obsolete]
    public Task<GetQrVerificationEventsResponse> GetQrVerificationEventsAsync(GetQrVerificationEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // Event retrieval posts to BaseRoute with no suffix, so the constructor's route is the
        // endpoint.
        return _httpMethods.JsonPostAsync<GetQrVerificationEventsRequest, GetQrVerificationEventsResponse>(request, BaseRoute, parameters, JsonSerializerSettings, cancellationToken);
    }

    [Obsolete]
    public Task<FindCodeEventsResponse> FindQrVerificationEventsAsync(FindQrVerificationEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // Searching answers with FindCodeEventsResponse, a different type from the one
        // GetQrVerificationEventsAsync returns.
        string route = $"{BaseRoute}/find";
        return _httpMethods.JsonPostAsync<FindQrVerificationEventsRequest, FindCodeEventsResponse>(request, route, parameters, JsonSerializerSettings, cancellationToken);
    }

    #region without parameters

    public Task<GetQrVerificationEventsResponse> GetQrVerificationEventsAsync(GetQrVerificationEventsRequest request, CancellationToken cancellationToken)
    {
        // Uses the stored RequestParameters instead of a per-call argument; the endpoint and types
        // match the Obsolete overload.
        return _httpMethods.JsonPostAsync<GetQrVerificationEventsRequest, GetQrVerificationEventsResponse>(request, BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    public Task<FindCodeEventsResponse> FindQrVerificationEventsAsync(FindQrVerificationEventsRequest request, CancellationToken cancellationToken)
    {
        string route = $"{BaseRoute}/find";
        // Same /find search as above, sent with the parameters kept since construction.
        return _httpMethods.JsonPostAsync<FindQrVerificationEventsRequest, FindCodeEventsResponse>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
    }

    #endregion
}
