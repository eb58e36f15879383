using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.Enterprise.SDK.API;

/// <summary>
/// Gives the signed-in user a token and a role for one analytics server, as
/// <see cref="NvrServerAuthenticationApi"/> does for NVR servers.
/// </summary>
public class AnalyticsServerAuthenticationApi : BaseApi
{
    internal AnalyticsServerAuthenticationApi(HttpClientInternal httpClientInternal, Uri address)
        : base(httpClientInternal, address, "AnalyticsServerAuth")
    {
    }

    public record AcquireAccessResult(
        AnalyticsServerId ServerId,
        AnalyticsServerPermissions Role,
        string Token);

    public Task<WebRequiredResult<AcquireAccessResult>> AcquireAccessAsync(
        AnalyticsServerId serverId,
        CancellationToken cancellationToken)
    {
        var uri = GetUri(query: $"serverId={serverId}");
        return _httpClientInternal.PostRequiredAsync<AcquireAccessResult>(uri, cancellationToken);
    }
}
