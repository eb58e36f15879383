/*
 * Logs in against BaseRoute through the HttpMethods helper. It either POSTs the server user as
 * JSON and reads back a Bearer, or sends a plain GET that returns the raw response as a string.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.Http;

namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection
{
    public class AuthApi : ApiBase
    {
        private readonly HttpMethods _httpMethods;

        public AuthApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
            : base(route, requestParameters, jsonSerializerSettings)
        {
            _httpMethods = httpMethods;
        }

        public Task<Bearer> LoginPostAsync(RequestParameters parameters, CancellationToken cancellationToken)
        {
            // The pattern fails for a null User or for any type other than ServerUser, and both
            // cases throw ArgumentException. A null parameters object throws
            // NullReferenceException before the check is reached.
            if (!(parameters.User is ServerUser serverUser)) throw new ArgumentException("User is not valid!");
            return _httpMethods.JsonPostAsync<ServerUser, Bearer>(serverUser, BaseRoute, parameters, JsonSerializerSettings, cancellationToken);
        }
        
        [Obsolete("Use LoginPostAsync instead this method")]
        public Task<string?> LoginGetAsync(RequestParameters parameters, CancellationToken cancellationToken)
        {
            return _httpMethods.GetAsStringAsync(BaseRoute, parameters, cancellationToken);
        }
    }
}
