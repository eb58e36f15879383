namespace TelreRex.Client.SDK;

/// <summary>
/// The common state of a server that a plug-in connects to: its identity, its channels and its
/// state, each change told through PropertyChanged, and the errors of the server in ErrorsContainer.
/// A plug-in's server sets them while it connects and disconnects.
/// </summary>
public abstract class ServerBase : NotifyObject, IServer
{
    private Marker _marker;
    private Marker _uniqueMarker;
    private string _uuid;
    private string _name;
    private string _host;
    private uint _port;
    private DateTime _time;
    private Version _version;
    private int _disksAmount;
    private IServerArchive _archive;
    private IServerAutomation _automation;
    private IServerAnalytics _analytics;
    private IReadOnlyList<IServerChannel> _channels = [];
    private ServerState _serverState;
    private IUserActionsLogger _userActionsLogger;
    private bool _canReadLogs;

    public event EventHandler Disconnected;

    /// <summary>
    /// The errors of this server; Diagnostic shows them.
    /// </summary>
    protected ErrorsContainer ErrorsContainer { get; } = new();

    public Marker Marker { get => _marker; protected set => SetProperty(ref _marker, value); }
    public Marker UniqueMarker { get => _uniqueMarker; protected set => SetProperty(ref _uniqueMarker, value); }
    public string Uuid { get => _uuid; protected set => SetProperty(ref _uuid, value); }
    public string Name { get => _name; protected set => SetProperty(ref _name, value); }
    public string Host { get => _host; protected set => SetProperty(ref _host, value); }
    public uint Port { get => _port; protected set => SetProperty(ref _port, value); }
    public DateTime Time { get => _time; protected set => SetProperty(ref _time, value); }
    public Version Version { get => _version; protected set => SetProperty(ref _version, value); }
    public int DisksAmount { get => _disksAmount; protected set => SetProperty(ref _disksAmount, value); }
    public IServerArchive Archive { get => _archive; protected set => SetProperty(ref _archive, value); }
    public IServerAutomation Automation { get => _automation; protected set => SetProperty(ref _automation, value); }
    public IServerAnalytics Analytics { get => _analytics; protected set => SetProperty(ref _analytics, value); }
    public IReadOnlyList<IServerChannel> Channels { get => _channels; protected set => SetProperty(ref _channels, value ?? []); }
    public ServerState ServerState { get => _serverState; protected set => SetProperty(ref _serverState, value); }
    public IUserActionsLogger UserActionsLogger { get => _userActionsLogger; protected set => SetProperty(ref _userActionsLogger, value); }
    public bool CanReadLogs { get => _canReadLogs; protected set => SetProperty(ref _canReadLogs, value); }
    public IDiagnostic Diagnostic => ErrorsContainer;

    public abstract Task<IConnectionReport> ConnectAsync(ServerConnectionInfo info, CancellationToken cancellationToken);

    public abstract void Disconnect();

    public abstract bool CheckForDuplicates(IReadOnlyList<IServer> otherServers);

    /// <summary>
    /// Tells the watchers that the server dropped the connection by itself.
    /// </summary>
    protected void OnDisconnected() => Disconnected?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// The channels become none; the old ones that can be disposed are.
    /// </summary>
    protected void ClearChannels()
    {
        var channels = Channels;
        Channels = [];
        foreach (var channel in channels.OfType<IDisposable>())
            channel.Dispose();
    }

    /// <summary>
    /// Disposing disconnects; overrides call the base.
    /// </summary>
    public virtual void Dispose()
    {
        Disconnect();
    }

    public override string ToString() => $"{Name} ({Marker})";
}
