/*
 * Switches the analytics processor's test mode by POSTing a TestModeRequest as JSON to BaseRoute
 * plus "/test_mode" through the shared HttpMethods helper. The obsolete overload sends
 * RequestParameters given on each call. The current one sends the parameters fixed at
 * construction, which ApiBase guarantees are non-null.
 */
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Analytics.SDK.Types.Certification;

namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection
{
    public class AnalyticsProcessorApi : ApiBase
    {
        private readonly HttpMethods _httpMethods;

        public AnalyticsProcessorApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
            : base(route, requestParameters, jsonSerializerSettings)
        {
            _httpMethods = httpMethods;
        }

        [System.Obsolete]
        public Task<bool> SetTestModeAsync(TestModeRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            string apiRoute = $"{BaseRoute}/test_mode";
            return _httpMethods.JsonPostAsync(request, apiRoute, parameters, JsonSerializerSettings, cancellationToken);
        }
        
        public Task<bool> SetTestModeAsync(TestModeRequest request, CancellationToken cancellationToken)
        {
            // For a base route of "processor" this gives "processor/test_mode".
            string apiRoute = $"{BaseRoute}/test_mode";
            return _httpMethods.JsonPostAsync(request, apiRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
        }
    }
}
