/*
 * Connection to an enterprise service: a state with a change event, connect and disconnect, and an
 * async lookup that maps internal user ids for a server to strings.
 */
using TelreRex.Enterprise.Domain.Shared;
using System.Collections.Generic;

namespace TelreRex.Configurator.SDK.Services;

/// <summary>
/// Separates a disconnect by the user from a failed connect.
/// </summary>
public enum EnterpriseConnectionState
{
    DisconnectedByUser,
    CannotConnect,
    Connected
}

public interface IEnterpriseControlService : IDisposable
{
    EnterpriseConnectionState ConnectionState { get; }
    event EventHandler<EnterpriseConnectionStateChangedEventArgs> ConnectionStateChanged;

    void Connect(string host, int port, string login, string password);
    void Disconnect();

    Task<EnterpriseResponse<IReadOnlyDictionary<uint, string>>> MatchInternalIdAsync(VideoServerId serverId, IEnumerable<uint> internalUserIds, CancellationToken cancellationToken);
}
