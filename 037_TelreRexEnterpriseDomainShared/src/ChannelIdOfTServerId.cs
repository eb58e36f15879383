/*
 * Base for channel ids that pair a server id with an index, ordering first by server id and then
 * by index.
 */
using System;
using System.Buffers;
using System.Text.Json.Serialization;
using JetBrains.Annotations;

namespace TelreRex.Enterprise.Domain.Shared;

/// <summary>
///     Unique channel ID
/// </summary>
[PublicAPI]
public abstract record ChannelId<TServerId>(TServerId ServerId, uint Index) : IChannelId, IComparable<ChannelId<TServerId>>
    where TServerId : IServerId
{
    /// <inheritdoc cref="IChannelId.ServerId" />
    IServerId IChannelId.ServerId => ServerId;

    /// <inheritdoc cref="IComparable{T}.CompareTo" />
    public int CompareTo(ChannelId<TServerId>? other)
    {
        // A null other makes this id sort after it.
        if (other == null)
            return 1;

        int serverIdComparison = ServerId.CompareTo(other.ServerId);
        // For example, on the same server, indexes 2 and 5 compare as 2 to 5, which is negative,
        // so index 2 sorts first.
        return serverIdComparison == 0
            ? Index.CompareTo(other.Index)
            : serverIdComparison;
    }
}
