/*
 * Security settings of a server: the maximum user access level, user and channel permission maps,
 * and server access settings.
 */
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Settings.Security;

namespace TelreRex.Configurator.SDK.Models;

public interface ISecuritySettings : ISettings
{
    AccessLevel MaxUserAccessLevel { get; }

    IReadOnlyList<UserPermissionsMap> Users { get; }
    IReadOnlyList<ChannelPermissionsMap> Channels { get; }

    ServerAccessSettings ServerAccess { get; }
}
