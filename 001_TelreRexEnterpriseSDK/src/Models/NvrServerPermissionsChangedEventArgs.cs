/*
 * Event data giving the permissions one role has on one NVR server.
 */
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Enterprise.SDK.Models;

public sealed record NvrServerPermissionsChangedEventArgs
    (NvrServerId ServerId, RoleId RoleId, NvrServerPermissions Permissions);
