/*
 * Decides whether a new permission set takes anything away from, or adds anything to, a current
 * one, checking server flags, log flags, channels, event access level and TxLimit in turn. Each
 * check is independent, so a change that removes one flag and adds another counts as both a
 * downgrade and an upgrade. Both methods stop at the first part that reports a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Enterprise.Domain.Shared.Security;

public static class ServerPermissionsComparer
{
    /// <summary>
    /// Example: a current TxLimit of 0 and a new one of 5 become uint.MaxValue and 4, so moving
    /// from no limit to 5 is a downgrade.
    /// </summary>
    public static bool DetectDowngrade(this IServerPermissions current, IServerPermissions @new)
    {
        return current.Server.DetectDowngrade(@new.Server) ||
            current.Log.DetectDowngrade(@new.Log) ||
            current.Channels.DetectDowngrade(@new.Channels) ||
            current.AccessLevelForEvents.DetectDowngrade(@new.AccessLevelForEvents) ||
            unchecked(current.TxLimit - 1).DetectDowngrade(unchecked(@new.TxLimit - 1));
    }

    public static bool DetectUpgrade(this IServerPermissions current, IServerPermissions @new)
    {
        return current.Server.DetectUpgrade(@new.Server) ||
            current.Log.DetectUpgrade(@new.Log) ||
            current.Channels.DetectUpgrade(@new.Channels) ||
            current.AccessLevelForEvents.DetectUpgrade(@new.AccessLevelForEvents) ||
            unchecked(current.TxLimit - 1).DetectUpgrade(unchecked(@new.TxLimit - 1));
    }

    /// <summary>
    /// Values compare by CompareTo, so a larger TxLimit counts as an upgrade and a smaller one as a
    /// downgrade. A TxLimit of 0 is no limit, as in PermissionsExtensions.Compose, so the callers
    /// subtract 1 first: 0 wraps to the largest value.
    /// </summary>
    static bool DetectDowngrade<T>(this T current, T @new) where T : IComparable<T> => current.CompareTo(@new) > 0;
    static bool DetectUpgrade<T>(this T current, T @new) where T : IComparable<T> => current.CompareTo(@new) < 0;

    static bool DetectDowngrade(this IReadOnlyList<IChannelPermissions> current, IReadOnlyList<IChannelPermissions> @new)
    {
        // Fewer channels in the new list is a downgrade outright. Extra channels in the new list
        // are never looked at here, since Zip stops at the shorter list.
        if (current.Count > @new.Count)
        {
            return true;
        }

        var downgrades = current.Zip(@new, DetectChannelDowngrade);

        return downgrades.Any(item => item);
    }

    static bool DetectUpgrade(this IReadOnlyList<IChannelPermissions> current, IReadOnlyList<IChannelPermissions> @new)
    {
        // More channels in the new list counts as an upgrade even if the added channels grant
        // nothing.
        if (current.Count < @new.Count)
        {
            return true;
        }

        var upgrades = current.Zip(@new, DetectChannelUpgrade);

        return upgrades.Any(item => item);
    }

    public static bool DetectDowngrade(this IPermissions current, IPermissions @new)
    {
        return current.CanConnect.DetectDowngrade(@new.CanConnect) ||
            current.CanSetup.DetectDowngrade(@new.CanSetup) ||
            current.CanPlayArchive.DetectDowngrade(@new.CanPlayArchive) ||
            current.CanControl.DetectDowngrade(@new.CanControl);
    }

    public static bool DetectUpgrade(this IPermissions current, IPermissions @new)
    {
        return current.CanConnect.DetectUpgrade(@new.CanConnect) ||
            current.CanSetup.DetectUpgrade(@new.CanSetup) ||
            current.CanPlayArchive.DetectUpgrade(@new.CanPlayArchive) ||
            current.CanControl.DetectUpgrade(@new.CanControl);
    }

    public static bool DetectChannelDowngrade(this IChannelPermissions current, IChannelPermissions @new)
    {
        // Checks the channel's own flags first, then its audio flags; either one going down is
        // enough.
        return current.DetectDowngrade(@new) || current.AudioPermissions.DetectDowngrade(@new.AudioPermissions);
    }

    public static bool DetectChannelUpgrade(this IChannelPermissions current, IChannelPermissions @new)
    {
        return current.DetectUpgrade(@new) || current.AudioPermissions.DetectUpgrade(@new.AudioPermissions);
    }

    /// <summary>
    /// This overload is picked over the generic one for bools: only a change from true to false is
    /// a downgrade.
    /// </summary>
    static bool DetectDowngrade(this bool current, bool @new) => current != @new && current;

    /// <summary>
    /// Only a change from false to true is an upgrade.
    /// </summary>
    static bool DetectUpgrade(this bool current, bool @new) => current != @new && !current;
}
