/*
 * Holds one channel's four access flags plus a separate set of audio flags as an immutable record,
 * which can be copied from any IChannelPermissions. Equality against the interfaces comes in two
 * depths: flags only, or flags plus audio.
 */
using System;

namespace TelreRex.Enterprise.Domain.Shared.Security;

public sealed record class ChannelPermissions(
    bool CanConnect,
    bool CanSetup,
    bool CanPlayArchive,
    bool CanControl,
    Permissions AudioPermissions
) : IChannelPermissions, IEquatable<IPermissions>, IEquatable<IChannelPermissions>
{
    public static readonly ChannelPermissions Empty = new ChannelPermissions(false, false, false, false, new Permissions(false, false, false, false));

    IPermissions IChannelPermissions.AudioPermissions { get => AudioPermissions; }

    public static ChannelPermissions CreateFrom(IChannelPermissions permissions) => new(
        permissions.CanConnect,
        permissions.CanSetup,
        permissions.CanPlayArchive,
        permissions.CanControl,
        Permissions.CreateFrom(permissions.AudioPermissions)
    );

    /// <summary>
    /// Ignores AudioPermissions, so two channels that differ only in audio compare equal here. The
    /// IChannelPermissions overload below adds that check.
    /// </summary>
    public bool Equals(IPermissions other)
    {
        return other != null &&
            CanConnect == other.CanConnect &&
            CanSetup == other.CanSetup &&
            CanPlayArchive == other.CanPlayArchive &&
            CanControl == other.CanControl;
    }

    public bool Equals(IChannelPermissions other)
    {
        return other != null &&
            Equals((IPermissions)other) &&
            AudioPermissions.Equals(other.AudioPermissions);
    }
}
