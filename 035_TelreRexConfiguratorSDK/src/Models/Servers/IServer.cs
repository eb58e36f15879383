/*
 * Common contract for a server connection: identity, endpoint, version, warnings, credentials and
 * connection state. It has Connected and Disconnected events and an async connect. The warning
 * lists are read-only synchronized collections.
 */
using TelreRex.UICommon.Collections;
using System.ComponentModel;

namespace TelreRex.Configurator.SDK.Models.Servers;

public interface IServer : IDisposable, INotifyPropertyChanged
{
    event Action Connected;
    event Action Disconnected;

    string Name { get; }

    string Host { get; }
    uint Port { get; }
    bool NoNet { get; }

    Version DisplayVersion { get; }
    InvalidConfigurationContext InvalidConfigurationContext { get; }

    ReadOnlySyncObservableCollection<string> EthernetWarnings { get; }
    ReadOnlySyncObservableCollection<string> DisksWarnings { get; }
    ReadOnlySyncObservableCollection<string> Warnings { get; }

    bool IsRootHasDefaultPassword { get; }
    Credential Credentials { get; set; }

    ServerState ServerState { get; }
    /// <summary>
    /// Settable, unlike ServerState, which is read-only.
    /// </summary>
    int TimeToReconnect { get; set; }

    Task ConnectAsync(CancellationToken cancellationToken);
    void Disconnect();

    /// <summary>
    /// Takes only the new host and port, while ISession.ChangeConnectionPoint takes the old point
    /// as well.
    /// </summary>
    void ChangeConnectionPoint(string newHost, uint newPort);
}
