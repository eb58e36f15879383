/*
 * Asks the server for access to one NVR server with a POST on the NvrServerAuth route. The
 * response is read as the server id, the granted permissions and a token, wrapped in
 * WebRequiredResult.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.Enterprise.SDK.API;

public class NvrServerAuthenticationApi : BaseApi
{
    internal NvrServerAuthenticationApi(HttpClientInternal httpClientInternal, Uri address) : base(httpClientInternal, address,
        "NvrServerAuth")
    {
    }

    public record AcquireAccessResult(
        NvrServerId ServerId,
        NvrServerPermissions Permissions,
        string Token);

    /// <summary>
    /// The server is chosen by the query string alone, not a request body.
    /// </summary>
    public Task<WebRequiredResult<AcquireAccessResult>> AcquireAccessAsync(
        NvrServerId serverId,
        CancellationToken cancellationToken)
    {
        // serverId is inserted into the query through its string form.
        var uri = GetUri(query: $"serverId={serverId}");
        return _httpClientInternal.PostRequiredAsync<AcquireAccessResult>(uri, cancellationToken);
    }
}
