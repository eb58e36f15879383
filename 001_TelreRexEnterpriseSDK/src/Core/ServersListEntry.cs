/*
 * Server list entry pairing a typed server id with title, connection state and optional last
 * error.
 */
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Enterprise.SDK.Core;

public record ServersListEntry<T>(T Id, string Title, bool IsConnected, string? LastError)
    where T : IServerId;
