/*
 * A video server: identity and address, time, version, disk count, archive, automation, analytics,
 * channels, state, diagnostics and a user-action logger. ConnectAsync returns a connection report;
 * Disconnect and the Disconnected event cover teardown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Enterprise.Domain.Shared.Security;

namespace TelreRex.Client.SDK;

public interface IServer : IUniqueMarked, INotifyPropertyChanged, IDisposable
{
    string Uuid { get; }

    string Name { get; }
        
    string Host { get; }
        
    uint Port { get; }
        
    DateTime Time { get; }
        
    Version Version { get; }
        
    int DisksAmount { get; }

    IServerArchive Archive { get; }
    
    IServerAutomation Automation { get; }
        
    IServerAnalytics Analytics { get; }
        
    IReadOnlyList<IServerChannel> Channels { get; }
        
    ServerState ServerState { get; }

    IDiagnostic Diagnostic { get; }
        
    IUserActionsLogger UserActionsLogger { get; }

    Task<IConnectionReport> ConnectAsync(ServerConnectionInfo info, CancellationToken cancellationToken);
    event EventHandler Disconnected;

    void Disconnect();
        
    /// <summary>
    /// Compares this server with a list of other servers and returns a bool.
    /// </summary>
    bool CheckForDuplicates(IReadOnlyList<IServer> otherServers);
}
