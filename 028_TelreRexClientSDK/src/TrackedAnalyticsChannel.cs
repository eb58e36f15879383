using System.Runtime.Serialization;

namespace TelreRex.Client.SDK;

/// <summary>
/// A channel that a widget follows for analytics, kept by its marker; Channel is the connected
/// channel, null while there is none.
/// </summary>
[DataContract(Namespace = "")]
public class TrackedAnalyticsChannel : NotifyObject, IChannelPresentation, IMarked
{
    [DataMember(Name = "Marker")]
    private Marker _marker;

    [DataMember(Name = "Name")]
    private string _name;

    private IServerChannel? _channel;
    private bool _isAnalyzing;
    private bool _isAnalyticsSource;
    private IReadOnlyList<AnalyticsModule> _modules = [];

    public TrackedAnalyticsChannel(Marker marker, string name)
    {
        _marker = marker ?? throw new ArgumentNullException(nameof(marker));
        _name = name;
    }

    public Marker Marker => _marker;

    public string Name => _channel?.Name ?? _name;

    public IServerChannel? Channel => _channel;

    public IServer? Server => _channel?.Server;

    public bool IsConnected => _channel != null;

    /// <summary>
    /// An analytics server analyses the channel.
    /// </summary>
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
        if (!SetProperty(ref _channel, channel, nameof(Channel)))
            return;
        if (channel != null)
            _name = channel.Name;
        OnPropertyChanged(nameof(Name));
        OnPropertyChanged(nameof(Server));
        OnPropertyChanged(nameof(IsConnected));
    }
}
