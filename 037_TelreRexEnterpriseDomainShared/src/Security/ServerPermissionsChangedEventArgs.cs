/*
 * Positional record pairing a video server identifier with its permissions; equality compares both
 * values.
 */
namespace TelreRex.Enterprise.Domain.Shared.Security;

public sealed record ServerPermissionsChangedEventArgs(
    VideoServerId ServerId, ServerPermissions Permissions);
