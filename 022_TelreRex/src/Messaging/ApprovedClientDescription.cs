/*
 * Holds what an approval packet needs about one user: id, name, event access level, server, log
 * and channel permissions, and transfer limit. Each permission value is read once from the
 * IServerPermissions passed to the constructor and then exposed read-only.
 */
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.Domain.Shared.Security;
using System.Collections.Generic;

namespace TelreRex.Messaging;

public sealed class ApprovedClientDescription
{
    public UserId UserId { get; }
    
    public UserName UserName { get; }
    
    public AccessLevel AccessLevelForEvents { get; }
    
    public IPermissions ServerPermissions { get; }

    public IReadOnlyList<IChannelPermissions> ChannelsPermissions { get; }

    public IPermissions LogPermissions { get; }

    public uint TxLimit { get; }

    public ApprovedClientDescription(UserId userId, UserName userName, IServerPermissions serverPermissions)
    {
        UserId = userId;
        UserName = userName;
            
        AccessLevelForEvents = serverPermissions.AccessLevelForEvents;
        ServerPermissions = serverPermissions.Server;
        ChannelsPermissions = serverPermissions.Channels;
        LogPermissions = serverPermissions.Log;
        TxLimit = serverPermissions.TxLimit;
    }
}
