namespace TelreRex.Client.SDK;

/// <summary>
/// The common part of a server that a plug-in connects to: its identity, state, channels and
/// errors, which the plug-in's server sets as it connects and disconnects.
/// </summary>
public abstract class ServerBase : NotifyObject, IServer
{
    private Marker _marker;
    private Marker _uniqueMarker;
    private string _uuid = Guid.NewGuid().ToString();
    private string _name;
    private string _host;
    private uint _port;
    private DateTime _time;
    private Version _version;
    private int _disksAmount;
    private IReadOnlyList<IServerChannel> _channels = Array.Empty<IServerChannel>();
    private ServerState _serverState;
    private bool _canReadLogs;

    /// <summary>
    /// The server's errors; each part of the server keeps its own in it.
    /// </summary>
    protected ErrorsContainer ErrorsContainer { get; } = new();

    public IDiagnostic Diagnostic => ErrorsContainer;

    public Marker Marker { get => _marker; protected set => SetProperty(ref _marker, value); }

    public Marker UniqueMarker { get => _uniqueMarker; protected set => SetProperty(ref _uniqueMarker, value); }

    /// <summary>
    /// A new GUID until the server tells its own.
    /// </summary>
    public string Uuid { get => _uuid; protected set => SetProperty(ref _uuid, value); }

    public string Name { get => _name; protected set => SetProperty(ref _name, value); }

    public string Host { get => _host; protected set => SetProperty(ref _host, value); }

    public uint Port { get => _port; protected set => SetProperty(ref _port, value); }

    public DateTime Time { get => _time; protected set => SetProperty(ref _time, value); }

    public Version Version { get => _version; protected set => SetProperty(ref _version, value); }

    public int DisksAmount { get => _disksAmount; protected set => SetProperty(ref _disksAmount, value); }

    public bool CanReadLogs { get => _canReadLogs; protected set => SetProperty(ref _canReadLogs, value); }

    public IServerArchive Archive { get; protected set; }

    public IServerAutomation Automation { get; protected set; }

    public IServerAnalytics Analytics { get; protected set; }

    public IUserActionsLogger UserActionsLogger { get; protected set; }

    public IReadOnlyList<IServerChannel> Channels { get => _channels; protected set => SetProperty(ref _channels, value); }

    public ServerState ServerState { get => _serverState; protected set => SetProperty(ref _serverState, value); }

    /// <summary>
    /// The connection was lost (not closed by Disconnect).
    /// </summary>
    public event EventHandler Disconnected;

    protected void OnDisconnected() => Disconnected?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// The server has no channels any more; the old ones are disposed.
    /// </summary>
    protected void ClearChannels()
    {
        var channels = Channels;
        Channels = Array.Empty<IServerChannel>();
        foreach (var channel in channels.OfType<IDisposable>())
            channel.Dispose();
    }

    public abstract Task<IConnectionReport> ConnectAsync(ServerConnectionInfo info, CancellationToken cancellationToken);

    public abstract void Disconnect();

    public abstract bool CheckForDuplicates(IReadOnlyList<IServer> otherServers);

    public virtual void Dispose() => Disconnect();
}
