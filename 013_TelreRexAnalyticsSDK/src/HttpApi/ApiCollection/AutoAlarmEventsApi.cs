/*
 * Queries automatic alarm events by POSTing request objects as JSON through the shared HttpMethods
 * helper. Plain retrieval goes to BaseRoute and searching goes to BaseRoute plus "/find", and each
 * returns its own response type. Both operations have an obsolete overload that takes
 * RequestParameters on each call and a current one that uses the parameters fixed at construction.
 */
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.Http;

namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection
{
    public class AutoAlarmEventsApi : ApiBase
    {
        private readonly HttpMethods _httpMethods;

        public AutoAlarmEventsApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
            : base(route, requestParameters, jsonSerializerSettings)
        {
            _httpMethods = httpMethods;
        }

        [System.Obsolete]
        public Task<GetAutoAlarmEventsResponse> GetEventsAsync(GetAutoAlarmEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            // Retrieval uses a POST, so the request object travels as the JSON body.
            return _httpMethods.JsonPostAsync<GetAutoAlarmEventsRequest, GetAutoAlarmEventsResponse>(request, BaseRoute, parameters, JsonSerializerSettings, cancellationToken);
        }

        [System.Obsolete]
        public Task<FindAlarmEventsResponse> FindEventsAsync(FindAutoAlarmEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            string apiRoute = BaseRoute + "/find";
            return _httpMethods.JsonPostAsync<FindAutoAlarmEventsRequest, FindAlarmEventsResponse>(request, apiRoute, parameters, JsonSerializerSettings, cancellationToken);
        }
        
        /// <summary>
        /// Same request as the obsolete overload, but it always uses the instance
        /// RequestParameters, so no per-call parameters can be supplied.
        /// </summary>
        public Task<GetAutoAlarmEventsResponse> GetEventsAsync(GetAutoAlarmEventsRequest request, CancellationToken cancellationToken)
        {
            return _httpMethods.JsonPostAsync<GetAutoAlarmEventsRequest, GetAutoAlarmEventsResponse>(request, BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        public Task<FindAlarmEventsResponse> FindEventsAsync(FindAutoAlarmEventsRequest request, CancellationToken cancellationToken)
        {
            // With a base route of "alarms", searches go to "alarms/find".
            string apiRoute = BaseRoute + "/find";
            return _httpMethods.JsonPostAsync<FindAutoAlarmEventsRequest, FindAlarmEventsResponse>(request, apiRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
        }
    }
}
