using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.Domain.Shared.Security;

namespace TelreRex.Enterprise.SDK.Models;

/// <summary>
/// Groups the permission shapes that the users and audit APIs read, as <see cref="LocalSecurityApi"/> does.
/// </summary>
public static class PermissionsApi
{
    /// <summary>
    /// A user's rights on a video server as a whole; the rights on its channels are read apart.
    /// </summary>
    public record VideoServerPermissions(
        Permissions Server,
        Permissions Log,
        AccessLevel AccessLevelForEvents,
        uint TxLimit);

    public record ChannelsPermissionsResponseItem(VideoServerChannelId ChannelId, ChannelPermissions Permissions);

    public record VideoServersListEntry(VideoServerId Id, string Title);

    /// <summary>
    /// The part of a server's rights that an audit item is about.
    /// </summary>
    public enum PermissionObjectType
    {
        Server,
        Log,
        Channel,
        Audio
    }

    /// <summary>
    /// One source of a user's rights: the role that grants them.
    /// </summary>
    public record PermissionAuditItem<TPermissions>(RoleIdentity Role, TPermissions Permissions);
}
