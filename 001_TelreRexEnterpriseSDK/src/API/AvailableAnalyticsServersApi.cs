/*
 * Fetches the list of analytics server descriptions with a single GET through the shared
 * HttpClientInternal.
 */
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.Enterprise.SDK.API
{
    public class AvailableAnalyticsServersApi : BaseApi
    {
        internal AvailableAnalyticsServersApi(HttpClientInternal httpClientInternal, Uri address) : base(httpClientInternal, address,
            "AvailableAnalyticsServers")
        {
        }

        public Task<WebRequiredResult<IReadOnlyList<AnalyticsServerDescription>>> GetServersAsync(
            CancellationToken cancellationToken)
        {
            // GetUri() is called without a path argument, so the request targets the URI for the
            // "AvailableAnalyticsServers" segment passed to the base constructor.
            var uri = GetUri();
            return _httpClientInternal.GetRequiredAsync<IReadOnlyList<AnalyticsServerDescription>>(uri,
                cancellationToken);
        }
    }
}
