/*
 * Retrieves the video server descriptions as a read-only list, using one GET through
 * HttpClientInternal.
 */
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.Enterprise.SDK.API
{
    public class AvailableVideoServersApi : BaseApi
    {
        internal AvailableVideoServersApi(HttpClientInternal httpClientInternal, Uri address) : base(httpClientInternal, address, "AvailableVideoServers")
        {
        }

        public Task<WebRequiredResult<IReadOnlyList<VideoServerDescription>>> GetServersAsync(
            CancellationToken cancellationToken)
        {
            // GetUri() takes no path here, so the request targets the URI for the
            // "AvailableVideoServers" segment.
            var uri = GetUri();
            return _httpClientInternal.GetRequiredAsync<IReadOnlyList<VideoServerDescription>>(uri,
                cancellationToken);
        }
    }
}
