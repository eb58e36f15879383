/*
 * Concrete, immutable form of IServerPermissions: server and log flags, per-channel flags in index
 * order, an event access level and TxLimit. CreateFrom turns any interface implementation into
 * these concrete types. The equality members compare the channel list by content, so two
 * separately built instances can match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Enterprise.Domain.Shared.Security;

public sealed record class ServerPermissions(
    Permissions Server,
    Permissions Log,
    IReadOnlyList<ChannelPermissions> Channels,
    AccessLevel AccessLevelForEvents,
    uint TxLimit
) : IServerPermissions, IEquatable<IServerPermissions>
{
    IPermissions IServerPermissions.Server => Server;

    IPermissions IServerPermissions.Log => Log;

    /// <summary>
    /// Exposed through IReadOnlyList covariance, so the same list object is returned without
    /// copying.
    /// </summary>
    IReadOnlyList<IChannelPermissions> IServerPermissions.Channels => Channels;

    public static ServerPermissions CreateFrom(IServerPermissions permissions) => new(
        Permissions.CreateFrom(permissions.Server),
        Permissions.CreateFrom(permissions.Log),
        permissions.Channels.Select(ChannelPermissions.CreateFrom).ToList(),
        permissions.AccessLevelForEvents,
        permissions.TxLimit
    );

    public bool Equals(IServerPermissions other)
    {
        return other != null &&
            Server.Equals(other.Server) &&
            Log.Equals(other.Log) &&
            Channels.SequenceEqual<IChannelPermissions>(other.Channels) &&
            AccessLevelForEvents == other.AccessLevelForEvents &&
            TxLimit == other.TxLimit;
    }

    public bool Equals(ServerPermissions other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // SequenceEqual compares channels item by item and in order, where the record's generated
        // equality would compare only the list references.
        return Server.Equals(other.Server) &&
            Log.Equals(other.Log) &&
            Channels.SequenceEqual(other.Channels) &&
            AccessLevelForEvents.Equals(other.AccessLevelForEvents) &&
            TxLimit == other.TxLimit;
    }

    public override int GetHashCode()
    {
        var hash = Server.GetHashCode();
        hash = hash * 397 ^ Log.GetHashCode();
        // Aggregate is seeded with the running hash and folds the channels in order, so reordering
        // channels changes the hash, in line with the ordered comparison in Equals.
        hash = hash * 397 ^ Channels.Aggregate(hash, (current, permissions) => current * 397 ^ permissions.GetHashCode());
        hash = hash * 397 ^ AccessLevelForEvents.GetHashCode();
        hash = hash * 397 ^ (int)TxLimit;
        return hash;
    }
}
