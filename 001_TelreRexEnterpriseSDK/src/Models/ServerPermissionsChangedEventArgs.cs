using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.Domain.Shared.Security;

namespace TelreRex.Enterprise.SDK.Models
{
    /// <summary>
    /// Аргументы события <see cref="ServerSentEventsClient.ServerPermissionsChanged"/>
    /// </summary>
    /// <param name="ServerId">Id сервера</param>
    /// <param name="RoleId">Id роли</param>
    /// <param name="Permissions">Признак смены прав</param>
    public sealed record ServerPermissionsChangedEventArgs(VideoServerId ServerId,
        RoleId RoleId,
        ServerPermissions Permissions);

    /// <summary>
    /// Аргументы события <see cref="ServerSentEventsClient.AnalyticsServerPermissionsChanged"/>
    /// </summary>
    /// <param name="ServerId">Id сервера</param>
    /// <param name="RoleId">Id роли</param>
    /// <param name="Permissions">Признак смены прав</param>
    public sealed record AnalyticsServerPermissionsChangedEventArgs(AnalyticsServerId ServerId,
        RoleId RoleId,
        AnalyticsServerPermissions Permissions);
}
