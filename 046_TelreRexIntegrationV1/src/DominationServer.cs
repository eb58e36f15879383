/*
 * Adapts a TelreRex SDK server connection to the ServerBase model. A subclass supplies the
 * TelreRexServer through TryCreateImplementation. ConnectAsync then connects it, copies its
 * settings into the base properties, builds channel wrappers and maps each connection failure to
 * an error entry and a matching report. While connected, change events from the server, its
 * settings and its archive storage are mirrored into the properties and into RecordStatistics.
 * Impl is the shared state: it is set before connecting and cleared by CloseConnection through
 * Disconnect, which the failure branches and server-side disconnects call, so ConnectAsync can run
 * again afterwards.
 */
using System.Diagnostics.CodeAnalysis;
using TelreRex.Archive;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Exceptions;
using TelreRex.Common;
using TelreRex.IntegrationV1.Server;
using TelreRex.Messaging;
using LogMessage = TelreRex.Client.SDK.LogMessage;
using ServerDisconnectedException = TelreRex.Client.SDK.Exceptions.ServerDisconnectedException;

namespace TelreRex.IntegrationV1;

public abstract class DominationServer : ServerBase, IRecorder, ILogMessagesSource
{
    /// <summary>
    /// Wraps the base ErrorsContainer; it is cleared at the start of each ConnectAsync and filled
    /// by the failure branches, CheckForDuplicates and a revoked CanConnect.
    /// </summary>
    private readonly ConnectionErrors _connectionErrors;
    private protected readonly IServerReporter _serverReporter;
    private readonly DominationServerLogMessageEventDispatcher _logMessageEventDispatcher;
    private readonly DominationArchive _archive;
    private bool _hasArchiveLogAccess;
    /// <summary>
    /// Used when Marker.Port is null, so a marker without a port connects to 7000.
    /// </summary>
    private const ushort DefaultPort = 7000;
    /// <summary>
    /// Holds the event subscriptions on the current Impl; it is replaced on connect and disposed by
    /// CloseConnection, and starting empty lets CloseConnection run before any connect.
    /// </summary>
    private IReadOnlyList<IDisposable> _disposeOnDisconnect = Array.Empty<IDisposable>();

    /// <summary>
    /// Builds the SDK server for the subclass without connecting it; false ends ConnectAsync with
    /// the returned report and the state set back to Disconnected, while true must supply a server.
    /// </summary>
    private protected abstract bool TryCreateImplementation(ServerConnectionInfo info, string host, ushort port,
        ConnectionErrors connectionErrors, [NotNullWhen(true)] out TelreRexServer? server,
        [NotNullWhen(false)] out IConnectionReport? connectionReport);

    public ServerRecordStatistics RecordStatistics { get; }

    /// <summary>
    /// Non-null only between a successful TryCreateImplementation and CloseConnection; the other
    /// members treat null as having no connection.
    /// </summary>
    internal TelreRexServer? Impl { get; private set; }

    internal bool HasArchiveLogAccess
    {
        get => _hasArchiveLogAccess;
        private set => SetProperty(ref _hasArchiveLogAccess, value, nameof(HasArchiveLogAccess));
    }

    /// <summary>
    /// Handlers are held by the dispatcher, which subscribes to the SDK log events only while at
    /// least one handler is attached and a connection exists.
    /// </summary>
    public event EventHandler<LogMessage> LogMessage
    {
        add => _logMessageEventDispatcher.LogMessage += value;
        remove => _logMessageEventDispatcher.LogMessage -= value;
    }

    /// <summary>
    /// Marker is assigned before the dispatcher is created because the dispatcher's converter reads
    /// server.Marker; UniqueMarker starts as the marker and is replaced once UpdateProperties
    /// learns the Uuid.
    /// </summary>
    protected DominationServer(Marker marker, ICurrentUser currentUser, IServerReporter serverReporter)
    {
        RecordStatistics = new ServerRecordStatistics();
        Marker = marker ?? throw new ArgumentNullException(nameof(marker));
        UniqueMarker = Marker;
        _serverReporter = serverReporter ?? throw new ArgumentNullException(nameof(serverReporter));
        _connectionErrors = new ConnectionErrors(ErrorsContainer);
        Archive = _archive = new DominationArchive(this);
        Automation = new DominationAutomation(this);
        UserActionsLogger = new UserActionsLogger(this, currentUser);
        _logMessageEventDispatcher = new DominationServerLogMessageEventDispatcher(this);
    }

    /// <summary>
    /// A second call while Impl is set throws; every connection failure after that returns a report
    /// instead of throwing, and each failure branch records an error and calls Disconnect so Impl
    /// is cleared for a retry.
    /// </summary>
    public override async Task<IConnectionReport> ConnectAsync(ServerConnectionInfo info, CancellationToken cancellationToken)
    {
        if (info == null)
        {
            throw new ArgumentNullException(nameof(info));
        }

        if (Impl != null)
        {
            throw new InvalidOperationException("Server is already connected!");
        }

        _connectionErrors.Clear();
        ServerState = ServerState.Connecting;

        var host = Marker.Host;
        // Example: a Marker.Port of 8080 gives 8080, and a null port gives 7000.
        var port = (ushort)(Marker.Port ?? DefaultPort);
        if (!TryCreateImplementation(info, host, port, _connectionErrors, out var server, out var connectionReport))
        {
            ServerState = ServerState.Disconnected;
            return connectionReport;
        }

        // Impl is set and subscribed before the network connect so the catch branches' Disconnect
        // can close and unsubscribe it, and so changes raised during the connect are already
        // mirrored.
        Impl = server;
        _disposeOnDisconnect = SubscribeChanges(Impl);
        try
        {
            // Даём возможность пользователю отменить операцию
            cancellationToken.ThrowIfCancellationRequested();
            await Impl.ConnectAsync(cancellationToken).ConfigureAwait(false);
            // A connect that completes without permission is turned into
            // UnauthorizedAccessException so it reaches the invalid-credential branch below.
            if (!Impl.CanConnect)
            {
                throw new UnauthorizedAccessException();
            }

            UpdateProperties(Impl);

            // Узнаём статусы дисков
            var disksStates = await Impl.GetDisksStatesAsync(cancellationToken);
            // Only the disk count is kept; GetDisksModelsNamesAsync queries the states again for
            // model names.
            DisksAmount = disksStates.Disks.Count;

            Channels = ConstructChannels(Impl.Channels);
            // The state becomes Connected only after properties and channels are filled, and the
            // dispatcher attaches log handlers afterwards because it needs Impl.
            ServerState = ServerState.Connected;
            _logMessageEventDispatcher.OnConnect();
            return info.ConnectionReportFactory.CreateSuccess();
        }
        catch (OperationCanceledException)
        {
            _connectionErrors.AddOperationCanceledError();
            Disconnect();
            return info.ConnectionReportFactory.CreateNotResponding();
        }
        catch (UnauthorizedAccessException)
        {
            _connectionErrors.AddUnauthorizedAccessError();
            Disconnect();
            return info.ConnectionReportFactory.CreateInvalidCredential();
        }
        catch (ConnectedToSecondaryNetworkAdapterException ex)
        {
            _connectionErrors.AddConnectedToSecondaryNetworkAdapterError(ex.PrimaryIP);
            Disconnect();
            return info.ConnectionReportFactory.ConnectedToSecondaryNetworkAdapter(ex.PrimaryIP);
        }
        catch (System.Net.Sockets.SocketException)
        {
            _connectionErrors.AddServerUnavailableError();
            Disconnect();
            return info.ConnectionReportFactory.CreateUnavailable();
        }
        catch (EnterpriseUnavailableException)
        {
            _connectionErrors.EnterpriseUnavailableUnavailableError(Marker);
            Disconnect();
            return info.ConnectionReportFactory.CreateEnterpriseError();
        }
        catch (ConnectionLimitException)
        {
            _connectionErrors.AddConnectionLimitError();
            Disconnect();
            return info.ConnectionReportFactory.CreateConnectionLimit();
        }
        catch (Exception ex)
        {
            _connectionErrors.AddUnknownError(ex);
            Disconnect();
            return info.ConnectionReportFactory.CreateUnknownError(ex);
        }
    }

    /// <summary>
    /// Each token pairs a subscribe and an unsubscribe action for one source (the server, its
    /// settings or its archive storage); the returned list is what CloseConnection disposes.
    /// </summary>
    private protected virtual IReadOnlyList<IDisposable> SubscribeChanges(TelreRexServer server)
    {
        return new IDisposable[]
        {
            new DisposableToken<TelreRexServer>(server, x => x.Instance.PropertyChanged += Server_PropertyChanged, x => x.Instance.PropertyChanged -= Server_PropertyChanged),
            new DisposableToken<TelreRexServer>(server, x => x.Instance.Disconnected += Server_Disconnected, x => x.Instance.Disconnected -= Server_Disconnected),
            new DisposableToken<TelreRexServerSettings>(server.Settings, x => x.Instance.PropertyChanged += ServerSettings_PropertyChanged, x => x.Instance.PropertyChanged -= ServerSettings_PropertyChanged),
            new DisposableToken<TelreRexArchive.RecorderStorage>(server.Archive.Storage, x => x.Instance.PropertyChanged += Storage_PropertyChanged, x => x.Instance.PropertyChanged -= Storage_PropertyChanged),
        };
    }

    /// <summary>
    /// Wraps every SDK channel in a DominationServerChannel bound to this server, in the order the
    /// SDK lists them.
    /// </summary>
    private IReadOnlyList<IServerChannel> ConstructChannels(TelreRexChannels channels)
    {
        return channels.Select(channel => new DominationServerChannel(channel, this)).Cast<IServerChannel>().ToList();
    }

    public override void Disconnect()
    {
        CloseConnection();
        ServerState = ServerState.Disconnected;
    }

    /// <summary>
    /// Two DominationServer instances count as duplicates when their Uuid values match; all matches
    /// go into one error and true is returned, and servers of other types are never compared.
    /// </summary>
    public override bool CheckForDuplicates(IReadOnlyList<IServer> otherServers)
    {
        var duplicatedServers = otherServers.OfType<DominationServer>().Where(server => server.Uuid == Uuid).ToArray();
        var hasDuplicates = duplicatedServers.Length != 0;
        if (hasDuplicates)
        {
            _connectionErrors.AddDuplicateConnectionError(duplicatedServers);
        }

        return hasDuplicates;
    }

    private void CloseConnection()
    {
        // Archive access is revoked even when Impl is already null, so the archive always sees the
        // disconnected state.
        HasArchiveLogAccess = false;
        _archive.AccessChanged();
        if (Impl == null)
        {
            return;
        }

        // Необходимо, чтобы уже не пришли события, когда Impl уже будет неактуальным и мы получим NRE
        _logMessageEventDispatcher.OnCloseConnection();
        ClearChannels();
        // The list is swapped for an empty one before disposing, so a nested call during Dispose
        // finds nothing left to dispose.
        var subscribedBefore = _disposeOnDisconnect;
        _disposeOnDisconnect = Array.Empty<IDisposable>();
        foreach (var disposable in subscribedBefore)
        {
            disposable.Dispose();
        }

        // Impl is closed only after all handlers are detached, and it is cleared last so
        // ConnectAsync may run again.
        Impl.Close();
        Impl = null;
    }
    
    /// <summary>
    /// Copies the connected server's identity and status into the base properties; the
    /// property-change handlers keep the same values current afterwards.
    /// </summary>
    private void UpdateProperties(TelreRexServer server)
    {
        Uuid = server.Settings.Inn;
        Name = GetServerName(server.Settings);
        Host = server.Host;
        Port = (uint)server.Port;
        // UniqueMarker is rebuilt from the Uuid assigned above, so these two assignments must stay
        // in this order.
        UniqueMarker = Marker.ForServer("nvid", Uuid, 0);
        Time = server.Time + server.TimeOffset;
        HasArchiveLogAccess = server.CanPlayLog;
        _archive.AccessChanged();
        Version = server.DisplayVersion;
        CanReadLogs = server.CanReadLog;
        UpdateRecordingSpeed(server.Archive.Storage);
        UpdateIncomingTraffic(server.Settings);
        UpdateOutgoingTraffic(server.Settings);
    }

    private void UpdateRecordingSpeed(TelreRexArchive.RecorderStorage storage)
    {
        // Example: a Speed of 2048 gives 2.0.
        var recordingSpeedInMbits = storage.Speed / 1024d;
        RecordStatistics.CurrentRecordingSpeed = recordingSpeedInMbits;
    }

    private void UpdateOutgoingTraffic(TelreRexServerSettings settings)
    {
        // The two outgoing speeds are summed, multiplied by 8 and divided by 1024; for example,
        // 100 and 28 give 128 * 8 / 1024 = 1.0.
        var trafficSpeedInMbits = (settings.Eth0OutSpeed + settings.Eth3OutSpeed) * 8 / 1024d;
        RecordStatistics.CurrentOutgoingTraffic = trafficSpeedInMbits;
    }

    private void UpdateIncomingTraffic(TelreRexServerSettings settings)
    {
        // Uses the same formula as outgoing traffic, over the two incoming speeds.
        var trafficSpeedInMbits = (settings.Eth1InSpeed + settings.Eth2InSpeed) * 8 / 1024d;
        RecordStatistics.CurrentIncomingTraffic = trafficSpeedInMbits;
    }

    /// <summary>
    /// Does nothing while disconnected; otherwise it only asks the SDK to query, and
    /// RecordStatistics changes later when the storage and settings raise PropertyChanged for the
    /// speeds.
    /// </summary>
    public void UpdateRecordStatistics()
    {
        if (Impl != null)
        {
            Impl.Archive.QueryRecorderStatistics();
            Impl.Settings.QueryNetworkStatistics();
        }
    }

    private void Storage_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (sender is not TelreRexArchive.RecorderStorage storage)
        {
            return;
        }

        // Only Speed affects RecordStatistics; other storage properties are ignored.
        if (e.PropertyName == nameof(storage.Speed))
        {
            UpdateRecordingSpeed(storage);
        }
    }

    private void ServerSettings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (sender is not TelreRexServerSettings settings)
        {
            return;
        }

        // Each setting is routed to the property derived from it; a change to either speed of a
        // pair recomputes the whole sum.
        if (e.PropertyName == nameof(settings.Inn))
        {
            Uuid = settings.Inn;
        }
        else if (e.PropertyName == nameof(settings.Caption))
        {
            Name = GetServerName(settings);
        }
        else if (e.PropertyName == nameof(settings.Eth1InSpeed) || e.PropertyName == nameof(settings.Eth2InSpeed))
        {
            UpdateIncomingTraffic(settings);
        }
        else if (e.PropertyName == nameof(settings.Eth0OutSpeed) || e.PropertyName == nameof(settings.Eth3OutSpeed))
        {
            UpdateOutgoingTraffic(settings);
        }
    }

    private void Server_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (sender is not TelreRexServer networkServer)
        {
            return;
        }

        if (e.PropertyName == nameof(networkServer.Host))
        {
            Host = networkServer.Host;
        }
        else if (e.PropertyName == nameof(networkServer.Port))
        {
            Port = (uint)networkServer.Port;
        }
        else if (e.PropertyName is nameof(networkServer.Time) or nameof(networkServer.TimeOffset))
        {
            // DateTime.MinValue means the server time is not known yet, so Time keeps its previous
            // value.
            if (networkServer.Time != DateTime.MinValue)
            {
                Time = networkServer.Time + networkServer.TimeOffset;
            }
        }
        else if (e.PropertyName == nameof(networkServer.Version))
        {
            Version = networkServer.DisplayVersion;
        }
        else if (e.PropertyName == nameof(networkServer.CanReadLog))
        {
            CanReadLogs = networkServer.CanReadLog;
        }
        else if (e.PropertyName == nameof(networkServer.CanConnect))
        {
            // Losing CanConnect disconnects only a server that is already Connected; while it is
            // Connecting, ConnectAsync checks CanConnect itself after the connect.
            if (ServerState == ServerState.Connected && !networkServer.CanConnect)
            {
                _connectionErrors.AddUnauthorizedAccessError();
                Disconnect();
            }
        }
        else if (e.PropertyName == nameof(networkServer.CanPlayLog))
        {
            HasArchiveLogAccess = networkServer.CanPlayLog;
            _archive.AccessChanged();
        }
    }

  
    private void Server_Disconnected(object sender, DisconnectedEventArgs e)
    {
        // Disconnect clears Impl and the subscriptions before OnDisconnected notifies the base.
        Disconnect();
        OnDisconnected();
    }
    
    private static string GetServerName(TelreRexServerSettings settings)
    {
        // Fallback name used when the server has no Caption.
        return settings.Caption ?? "Видеосервер";
    }
    
    /// <summary>
    /// Throws ServerDisconnectedException while disconnected; otherwise it returns one model per
    /// disk, in the order the server lists them.
    /// </summary>
    public async Task<IReadOnlyList<string>> GetDisksModelsNamesAsync(CancellationToken cancellationToken)
    {
        if (Impl == null)
        {
            throw new ServerDisconnectedException(Marker);
        }

        return (await Impl.GetDisksStatesAsync(cancellationToken).ConfigureAwait(false)).Disks.Select(disk => disk.Model).ToArray();
    }
}
