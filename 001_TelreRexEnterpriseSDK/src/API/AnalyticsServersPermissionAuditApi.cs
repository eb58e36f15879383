using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.Enterprise.SDK.API;

/// <summary>
/// Audit of users' rights on analytics servers, as <see cref="NvrServersPermissionAuditApi"/> is for NVR servers.
/// </summary>
public class AnalyticsServersPermissionAuditApi : BaseApi
{
    internal AnalyticsServersPermissionAuditApi(HttpClientInternal httpClientInternal, Uri address)
        : base(httpClientInternal, address, "AnalyticsServersPermissionAudit")
    {
    }

    public Task<WebRequiredResult<IReadOnlyList<Models.PermissionsApi.PermissionAuditItem<AnalyticsServerPermissions>>>> GetAllAsync(
        UserId userId, AnalyticsServerId serverId, CancellationToken cancellationToken)
    {
        var uri = GetUri("", $"userId={userId}&serverId={serverId}");
        return _httpClientInternal.GetRequiredAsync<IReadOnlyList<Models.PermissionsApi.PermissionAuditItem<AnalyticsServerPermissions>>>(uri, cancellationToken);
    }
}
