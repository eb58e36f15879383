/*
 * Requests the permission audit entries for one user on one video server, filtered by permission
 * object type and, optionally, a channel. The query string is built inline and sent as a GET
 * through the shared internal client, which returns a list of PermissionAuditItem<Permissions>.
 */
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Enterprise.SDK.Core;
using System.Collections.Generic;
using static TelreRex.Enterprise.SDK.Models.PermissionsApi;

namespace TelreRex.Enterprise.SDK.API;

public class VideoServersPermissionAuditApi : BaseApi
{
    internal VideoServersPermissionAuditApi(HttpClientInternal httpClientInternal, Uri address) : base(httpClientInternal, address, "VideoServersPermissionAudit") { }

    public Task<WebRequiredResult<IReadOnlyList<PermissionAuditItem<Permissions>>>> GetAllAsync(UserId userId, VideoServerId serverId, PermissionObjectType permissionObjectType, int? channelIndex, CancellationToken cancellationToken)
    {
        // channelIndex joins the query only when it has a value: 3 appends &channelIndex=3, and
        // null appends nothing.
        var requestUri = GetUri(string.Empty, $"userId={userId}&serverId={serverId}&permissionObjectType={permissionObjectType}{(channelIndex.HasValue ? $"&channelIndex={channelIndex}" : string.Empty)}");
        return _httpClientInternal.GetRequiredAsync<IReadOnlyList<Models.PermissionsApi.PermissionAuditItem<Permissions>>>(requestUri, cancellationToken);
    }
}
