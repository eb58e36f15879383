/*
 * Reads and writes access settings and fetches a key over HTTP by handing each request to the
 * shared HttpMethods helper with a route built from BaseRoute. Every operation comes in two
 * overloads. The obsolete one sends the RequestParameters passed on each call, and the current one
 * sends the RequestParameters fixed at construction. Settings are read with a GET and written with
 * a PUT on the same base route, while the key comes from a POST with no body to BaseRoute plus
 * "/key", read back as a byte array.
 */
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.Http;

namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection
{
    public class AccessApi : ApiBase
    {
        /// <summary>
        /// Helper that performs the HTTP calls; it is stored as given, with no null check.
        /// </summary>
        private readonly HttpMethods _httpMethods;

        public AccessApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
            : base(route, requestParameters, jsonSerializerSettings)
        {
            _httpMethods = httpMethods;
        }

        [System.Obsolete]
        public Task<AccessSettings> GetAccessSettingsAsync(RequestParameters parameters, CancellationToken cancellationToken)
        {
            return _httpMethods.JsonGetAsync<AccessSettings>(BaseRoute, parameters, JsonSerializerSettings, cancellationToken);
        }

        [System.Obsolete]
        public Task<bool> SetAccessSettingsAsync(AccessSettings accessSettings, RequestParameters parameters, CancellationToken cancellationToken)
        {
            return _httpMethods.JsonPutAsync(accessSettings, BaseRoute, parameters, JsonSerializerSettings, cancellationToken);
        }

        [System.Obsolete]
        public Task<byte[]> GetKeyAsync(RequestParameters parameters, CancellationToken cancellationToken)
        {
            // The key route adds its own slash, so a base route of "access" yields "access/key".
            string apiRoute = BaseRoute + "/key";
            return _httpMethods.JsonPostWithoutContentAsync<byte[]>(apiRoute, parameters, JsonSerializerSettings, cancellationToken);
        }
        
        public Task<AccessSettings> GetAccessSettingsAsync(CancellationToken cancellationToken)
        {
            return _httpMethods.JsonGetAsync<AccessSettings>(BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        public Task<bool> SetAccessSettingsAsync(AccessSettings accessSettings, CancellationToken cancellationToken)
        {
            return _httpMethods.JsonPutAsync(accessSettings, BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        public Task<byte[]> GetKeyAsync(CancellationToken cancellationToken)
        {
            string apiRoute = BaseRoute + "/key";
            return _httpMethods.JsonPostWithoutContentAsync<byte[]>(apiRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
        }
    }
}
