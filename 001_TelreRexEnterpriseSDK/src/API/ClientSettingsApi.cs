/*
 * Reads client settings from the "ClientSettings" endpoints: a profile as raw bytes, the local
 * security settings and the user description. Each method builds its address with GetUri and
 * returns the shared internal client's GetRequiredAsync task without awaiting it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Enterprise.SDK.Core;
using static TelreRex.Enterprise.SDK.Models.LocalSecurityApi;

namespace TelreRex.Enterprise.SDK.API;

public class ClientSettingsApi : BaseApi
{
    internal ClientSettingsApi(HttpClientInternal httpClientInternal, Uri address) : 
        base(httpClientInternal, address, "ClientSettings")
    {
    }

    /// <summary>
    /// The profile comes back as a byte array rather than a typed model, so interpreting its
    /// contents is left to the caller.
    /// </summary>
    public Task<WebRequiredResult<byte[]>> GetClientProfileAsync(CancellationToken cancellationToken)
    {
        var requestUri = GetUri("profile");
        return _httpClientInternal.GetRequiredAsync<byte[]>(requestUri, cancellationToken);
    }

    public Task<WebRequiredResult<LocalSecurity>> GetClientLocalSecurityAsync(CancellationToken cancellationToken)
    {
        var requestUri = GetUri("localSecurity");
        return _httpClientInternal.GetRequiredAsync<LocalSecurity>(requestUri, cancellationToken);
    }

    public Task<WebRequiredResult<UsersApi.UserDescription>> GetUserDescription(CancellationToken cancellationToken)
    {
        var requestUri = GetUri("userDescription");
        return _httpClientInternal.GetRequiredAsync<UsersApi.UserDescription>(requestUri, cancellationToken);
    }
}
