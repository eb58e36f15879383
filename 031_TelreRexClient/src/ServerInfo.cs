using TelreRex.Client.SDK;

namespace TelreRex.Client;

/// <summary>
/// A server as the servers list shows it: a saved or discovered server, whether it is switched on,
/// its connection state and its errors. Servers group by Scheme (the server type) and sort by Host.
/// </summary>
public class ServerInfo : NotifyObject
{
    private string _name;
    private string _uuid;
    private bool _isEnabled;
    private ServerState _serverState;
    private IReadOnlyList<IErrorDescriptor> _errors = [];

    public ServerInfo(Marker marker)
    {
        Marker = marker ?? throw new ArgumentNullException(nameof(marker));
        _name = marker.OriginalHost ?? string.Empty;
    }

    public Marker Marker { get; }

    public string Scheme => Marker.ServerType ?? string.Empty;

    public string Host => Marker.OriginalHost ?? string.Empty;

    public int? Port => Marker.Port;

    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    public string Uuid
    {
        get => _uuid;
        set => SetProperty(ref _uuid, value);
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set => SetProperty(ref _isEnabled, value);
    }

    public ServerState ServerState
    {
        get => _serverState;
        set => SetProperty(ref _serverState, value);
    }

    public IReadOnlyList<IErrorDescriptor> Errors
    {
        get => _errors;
        set => SetProperty(ref _errors, value ?? []);
    }

    /// <summary>
    /// The discovered server is this one: the same address and the same unique id.
    /// </summary>
    public bool IsExactMatch(DiscoveredServer discoveredServer)
        => discoveredServer != null && Marker == discoveredServer.Marker && Uuid == discoveredServer.Uuid;

    public override string ToString() => Name;
}
