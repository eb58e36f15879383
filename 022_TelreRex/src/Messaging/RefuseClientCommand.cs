/*
 * Builds an AUTH_CLIENT refusal by giving the shared packet builder a description with every right
 * denied, zero access level, no channels and a zero transfer limit. The header, token, id and name
 * are written as for an approval.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Messaging;

internal sealed class RefuseClientCommand : AuthClientCommandBase
{
    public RefuseClientCommand(string token, UserId userId, UserName userName) 
        : base(token, new ApprovedClientDescription(userId, userName, new RefusedServerPermission()))
    {
    }

    /// <summary>
    /// Writing nothing leaves bytes 68 to 171 as zeros. That is the same content
    /// ApproveClientCommand would write for these all-false rights, empty channel list and zero
    /// limit.
    /// </summary>
    protected override void WritePermissions(MemoryStream stream)
    {
        //right now, the client and the server are not checking permissions, so we will not write them
        return;
    }
}

internal class RefusedServerPermission : IServerPermissions
{
    public IPermissions Server { get; } = new RefusedPermission();

    public IPermissions Log { get; } = new RefusedPermission();

    public IReadOnlyList<IChannelPermissions> Channels { get; } = Array.Empty<IChannelPermissions>();

    public AccessLevel AccessLevelForEvents { get; } = AccessLevel.ZeroLevel;

    public uint TxLimit { get; }

    public bool Equals(IServerPermissions other)
    {
        return other is not null
            && Server.Equals(other.Server)
            && Log.Equals(other.Log)
            && Channels.SequenceEqual(other.Channels)
            && AccessLevelForEvents == other.AccessLevelForEvents
            && TxLimit == other.TxLimit;
    }
}

internal class RefusedPermission : IPermissions
{
    public bool CanConnect => false;

    public bool CanSetup => false;

    public bool CanPlayArchive => false;

    public bool CanControl => false;

    /// <summary>
    /// Equality compares only the four flags, so any IPermissions that denies all four rights
    /// equals a RefusedPermission.
    /// </summary>
    public bool Equals(IPermissions other)
    {
        return other is not null
            && CanConnect == other.CanConnect
            && CanSetup == other.CanSetup
            && CanPlayArchive == other.CanPlayArchive
            && CanControl == other.CanControl;
    }
}
