/*
 * Returns NVR server descriptions as a read-only list, fetched by one GET through
 * HttpClientInternal.
 */
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.Enterprise.SDK.API
{
    public class AvailableNvrServersApi : BaseApi
    {
        internal AvailableNvrServersApi(HttpClientInternal httpClientInternal, Uri address) : base(httpClientInternal, address,
            "AvailableNvrServers")
        {
        }

        public Task<WebRequiredResult<IReadOnlyList<NvrServerDescription>>> GetServersAsync(
            CancellationToken cancellationToken)
        {
            // With no argument, GetUri() targets the URI for the "AvailableNvrServers" segment set
            // in the constructor.
            var uri = GetUri();
            return _httpClientInternal.GetRequiredAsync<IReadOnlyList<NvrServerDescription>>(uri,
                cancellationToken);
        }
    }
}
