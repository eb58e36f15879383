/*
 * Triggers a macro for a channel by sending a POST with no body to BaseRoute plus the channel id,
 * and returns the nullable bool that HttpMethods reads from the response.
 */
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.Http;
using System;

namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection
{
    public class MacrosApi : ApiBase
    {
        private readonly HttpMethods m_HttpMethods;

        public MacrosApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
            : base(route, requestParameters, jsonSerializerSettings)
        {
            m_HttpMethods = httpMethods;
        }

        /// <summary>
        /// Same request as the newer overload, except that it uses the caller's parameters instead
        /// of the RequestParameters property.
        /// </summary>
        [Obsolete]
        public Task<bool?> RunMacrosAsync(int channelId, RequestParameters parameters, CancellationToken cancellationToken)
        {
            // channelId is appended with no separator, so any slash must already end BaseRoute. A
            // BaseRoute of "macros/" and id 5 give "macros/5".
            var route = BaseRoute + channelId.ToString();
            return m_HttpMethods.JsonPostWithoutContentAsync<bool?>(route, parameters, JsonSerializerSettings, cancellationToken);
        }

        public Task<bool?> RunMacrosAsync(int channelId, CancellationToken cancellationToken)
        {
            var route = BaseRoute + channelId.ToString();
            return m_HttpMethods.JsonPostWithoutContentAsync<bool?>(route, RequestParameters, JsonSerializerSettings, cancellationToken);
        }
    }
}
