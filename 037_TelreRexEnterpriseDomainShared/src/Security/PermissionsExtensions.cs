/*
 * Merges two ServerPermissions into one that grants whatever either side grants. Flags are ORed,
 * the higher access level wins, and channel lists are merged by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Enterprise.Domain.Shared.Security;

public static class PermissionsExtensions
{
    public static ServerPermissions Compose(ServerPermissions x, ServerPermissions y)
    {
        var channels = x.Channels.Zip(y.Channels, Compose).ToList();
        
        // Zip stops at the shorter list, so the longer list's tail is appended unmerged; for
        // example, 3 channels in x against 1 in y gives one merged channel plus x's second and
        // third.
        if (x.Channels.Count > channels.Count)
        {
            channels.AddRange(x.Channels.Skip(channels.Count));
        }
        else if (y.Channels.Count > channels.Count)
        {
            channels.AddRange(y.Channels.Skip(channels.Count));
        }

        // A TxLimit of 0 means no limit, so it dominates: 0 and 10 give 0, while 5 and 10 give 10.
        return new ServerPermissions(
            Compose(x.Server, y.Server),
            Compose(x.Log, y.Log),
            channels,
            ComposeAccessLevel(x.AccessLevelForEvents, y.AccessLevelForEvents),
            x.TxLimit == 0 || y.TxLimit == 0 ? 0 : Math.Max(x.TxLimit, y.TxLimit)
        );
    }

    static Permissions Compose(Permissions x, Permissions y)
    {
        return new Permissions()
        {
            CanConnect = x.CanConnect || y.CanConnect,
            CanSetup = x.CanSetup || y.CanSetup,
            CanPlayArchive = x.CanPlayArchive || y.CanPlayArchive,
            CanControl = x.CanControl || y.CanControl
        };
    }

    static ChannelPermissions Compose(ChannelPermissions x, ChannelPermissions y)
    {
        return new ChannelPermissions(
            x.CanConnect || y.CanConnect,
            x.CanSetup || y.CanSetup,
            x.CanPlayArchive || y.CanPlayArchive,
            x.CanControl || y.CanControl,
            Compose(x.AudioPermissions, y.AudioPermissions)
        );
    }

    internal static AccessLevel ComposeAccessLevel(AccessLevel x, AccessLevel y)
    {
        // On a tie, y is returned.
        return x > y ? x : y;
    }
}
