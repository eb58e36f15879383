using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.Enterprise.SDK.API;

/// <summary>
/// Approves a connection to a video server that presented the user's token, and gives the rights
/// that the user has there.
/// </summary>
public class AcquireApproveApi : BaseApi
{
    internal AcquireApproveApi(HttpClientInternal httpClientInternal, Uri address)
        : base(httpClientInternal, address, "AcquireApprove")
    {
    }

    public Task<WebRequiredResult<ConnectionResult>> AcquireApprove(Request request, CancellationToken cancellationToken)
    {
        var uri = GetUri();
        return _httpClientInternal.PostRequiredAsync<Request, ConnectionResult>(uri, request, cancellationToken);
    }

    public record Request(VideoServerId ServerId, string Token);

    public record ConnectionResult(ServerPermissions Permissions);
}
