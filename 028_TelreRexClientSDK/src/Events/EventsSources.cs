using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace TelreRex.Client.SDK.Events;

// The channels and servers whose archived events a search covers.

/// <summary>
/// A channel chosen for an event search, kept by its marker.
/// </summary>
[DataContract(Namespace = "")]
public class ChannelForSearching(Marker marker, string name) : NotifyObject, IChannelPresentation
{
    private IServerChannel? _channel;
    private bool _isAnalyzing;
    private bool _isAnalyticsSource;
    private IReadOnlyList<AnalyticsModule> _modules = [];

    [DataMember(Name = "Marker")]
    public Marker Marker { get; private set; } = marker;

    [DataMember(Name = "Name")]
    public string Name { get; private set; } = name;

    /// <summary>
    /// The connected channel; null while there is none.
    /// </summary>
    public IServerChannel? Channel => _channel;

    public bool IsAnalyzing
    {
        get => _isAnalyzing;
        set => SetProperty(ref _isAnalyzing, value);
    }

    public bool IsAnalyticsSource
    {
        get => _isAnalyticsSource;
        set => SetProperty(ref _isAnalyticsSource, value);
    }

    public IReadOnlyList<AnalyticsModule> Modules
    {
        get => _modules;
        set => SetProperty(ref _modules, value ?? []);
    }

    public void SetChannel(IServerChannel? channel)
    {
        if (SetProperty(ref _channel, channel, nameof(Channel)) && channel != null)
            Name = channel.Name;
    }
}

/// <summary>
/// A server offered to a log search; Server is the connected server, null while there is none.
/// </summary>
[DataContract(Namespace = "")]
public class ServerForSearching(Marker marker, string name) : NotifyObject
{
    private bool _isChecked;
    private IServer? _server;

    [DataMember(Name = "Marker")]
    public Marker Marker { get; private set; } = marker;

    [DataMember(Name = "Name")]
    public string Name { get; private set; } = name;

    [DataMember(Name = "IsChecked")]
    public bool IsChecked
    {
        get => _isChecked;
        set => SetProperty(ref _isChecked, value);
    }

    public IServer? Server => _server;

    /// <summary>
    /// The server is enabled and connected (attached).
    /// </summary>
    public bool IsConnected => _server != null;

    /// <summary>
    /// The server lets this user read its archive, where its log is.
    /// </summary>
    public bool HasLogAccess => _server?.Archive != null;

    public void SetServer(IServer? server)
    {
        if (!SetProperty(ref _server, server, nameof(Server)))
            return;
        OnPropertyChanged(nameof(IsConnected));
        OnPropertyChanged(nameof(HasLogAccess));
    }
}

public class AnalyticsEventsSourcesCollection(ObservableCollection<ChannelForSearching> channels)
    : ReadOnlyObservableCollection<ChannelForSearching>(channels);

public class ServerEventsSourcesCollection(ObservableCollection<ServerForSearching> servers)
    : ReadOnlyObservableCollection<ServerForSearching>(servers);
