using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using ConfigGUI.Model.Data;
using ConfigGUI.Model.Video;
using ConfigGUI.Services;
using ConfigGUI.View.EditChannelModules.ChannelSource;
using ConfigGUI.ViewModel.Base;
using Config.GUI.Helpers.Wpf;
using TelreRex;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Discovery;
using TelreRex.UICommon;
using Action = System.Action;

namespace ConfigGUI.ViewModel.EditChannelModules.EditChannelModules;

/// <summary>
/// The realtime stream of a video server's camera as the channel's source
/// (telrerex://login:password@host:port/camera[?substream]); the archive editor's sibling.
/// </summary>
public sealed class EditChannelRealtimeServerSourceViewModel : HttpServiceViewModel<EditChannelRealtimeServerSource, DataModel>
{
    private IVideoControllerManager _videoController;
    private Action<bool> _toggleVirtualTesting;
    private string _login;
    private string _password;
    private FoundServer _selectedServer;
    private bool _isCanDebugMode;
    private bool _serverConnected;
    private Channel _selectedChannel;
    private (int channel, bool useSubStream)? _saveChannel;
    private (string host, ushort port)? _connectedServerData;
    private Action _changeSource;
    private Action<bool> _selectedChanelChanged;
    private Action<bool> _changeDebugMode;
    private ISaveSettingsProvider _saveSettingsProvider;
    private ServerConnectManager _serverConnectManager;
    private readonly CancellationTokenSource _lifetime = new();
    private bool _isConnectAction;
    private bool _needReact = true;

    public EditChannelRealtimeServerSourceViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        ConnectServerCommand = new CommandHandler(() => TaskWatcher.Watch(ConnectServerAsync(), "Connect to Server Error"));
    }

    private IVisualConnector VisualConnector { get; set; }

    private ChannelInfo ChannelInfo { get; set; }

    public ObservableCollection<FoundServer> FoundServers { get; } = new();

    public ObservableCollection<Channel> ServerChannels { get; private set; } = new();

    public ICommand ConnectServerCommand { get; }

    public string Login
    {
        get => _login;
        set => this.RaisePropertyChanged(ref _login, value, nameof(Login));
    }

    public string Password
    {
        get => _password;
        set => this.RaisePropertyChanged(ref _password, value, nameof(Password));
    }

    public FoundServer SelectedServer
    {
        get => _selectedServer;
        set => this.RaisePropertyChanged(ref _selectedServer, value, nameof(SelectedServer));
    }

    public bool ServerConnected
    {
        get => _serverConnected;
        private set => this.RaisePropertyChanged(ref _serverConnected, value, nameof(ServerConnected));
    }

    public Channel SelectedChannel
    {
        get => _selectedChannel;
        set
        {
            if (Equals(_selectedChannel, value))
                return;
            if (_selectedChannel != null)
                _selectedChannel.PropertyChanged -= SelectedChannelOnPropertyChanged;
            _selectedChannel = value;
            if (_selectedChannel != null)
            {
                if (!_saveChannel.HasValue)
                    _selectedChannel.UseSecondStream = _selectedChannel.HasSecondStream;
                _selectedChannel.PropertyChanged += SelectedChannelOnPropertyChanged;
            }
            OnPropertyChanged(nameof(SelectedChannel));
        }
    }

    /// <summary>
    /// The selected camera gives depth frames (its media type); the virtual tests lock their bounds then.
    /// </summary>
    public bool Is3DSource => SelectedChannel?.Is3DChannel() == true;

    public bool IsCanDebugMode
    {
        get => _isCanDebugMode;
        set
        {
            if (Equals(_isCanDebugMode, value))
                return;
            _isCanDebugMode = value;
            OnPropertyChanged(nameof(IsCanDebugMode));
            _changeDebugMode?.Invoke(value);
        }
    }

    protected override void OnParameterInitialized()
    {
        var (channelInfo, saveSettingsProvider, changeSource, selectedChanelChanged, changeDebugMode,
                videoController, visualConnector, (_, serverConnectManager, toggleVirtualTesting)) =
            ((ChannelInfo, ISaveSettingsProvider, Action, Action<bool>, Action<bool>, IVideoControllerManager, IVisualConnector, (IDebugModeController, ServerConnectManager, Action<bool>)))Parameter;

        ChannelInfo = channelInfo;
        _saveSettingsProvider = saveSettingsProvider;
        _saveSettingsProvider.SaveSettings += SaveSettingsProviderOnSaveSettings;
        _changeSource = changeSource;
        _selectedChanelChanged = selectedChanelChanged;
        _changeDebugMode = changeDebugMode;
        _videoController = videoController;
        VisualConnector = visualConnector;
        _serverConnectManager = serverConnectManager;
        _toggleVirtualTesting = toggleVirtualTesting;

        Initialize();
    }

    private void Initialize()
    {
        var source = ChannelInfo.AnalyticsChannel.Source;
        Login = "guest";
        Password = "guest";

        _changeSource.Invoke();

        var parsed = Uri.TryCreate(source, UriKind.Absolute, out var uri) ? SourceParse(uri) : null;
        if (parsed is { } value && !string.IsNullOrWhiteSpace(value.host))
        {
            Login = value.login ?? string.Empty;
            Password = value.password ?? string.Empty;
            View.FoundServersComboBox.Text = $"{value.host}:{value.port}";
            _saveChannel = (value.cameraIndex, value.useSubstream);
            TaskWatcher.Watch(ConnectAsync(value.host, value.port), "Connect to Server Error");
        }
        else
        {
            VisualConnector.ChangeStatus(ConnectionStatusType.SourceNotSetup, "Источник не установлен");
        }

        TaskWatcher.Watch(DiscoverAsync(), "Server discovery error");
    }

    private async Task DiscoverAsync()
    {
        using var discoveryService = new TelreRexServerDiscovery();
        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token);
        timeout.CancelAfter(TimeSpan.FromSeconds(5));
        try
        {
            await discoveryService.DiscoverAsync(new ServerDiscoverySettings
            {
                OnServerDiscovered = found => Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (FoundServers.Any(s => s.Inn == found.INN))
                        return;
                    FoundServers.Add(new FoundServer { Inn = found.INN, Host = found.Host, Port = found.Port, Title = found.Title });
                })
            }, timeout.Token).ConfigureAwait(true);
        }
        catch (OperationCanceledException)
        {
        }
    }

    private async Task ConnectServerAsync()
    {
        var serverString = View.FoundServersComboBox.Text.Trim();
        var splitData = serverString.Split(':');
        ushort port = 7000;
        if (splitData.Length == 2 && !ushort.TryParse(splitData[1], out port))
        {
            _saveSettingsProvider.ErrorSaveText = "Порт задан неверно";
            return;
        }

        await ConnectAsync(splitData[0], port).ConfigureAwait(true);
    }

    private async Task ConnectAsync(string host, ushort port)
    {
        if (_isConnectAction)
            return;
        _isConnectAction = true;
        _saveSettingsProvider.ErrorSaveText = null;
        _saveSettingsProvider.SuccesSaveText = null;
        _saveSettingsProvider.IsSaveBtnEnabled = false;
        VisualConnector.ChangeStatus(ConnectionStatusType.Connecting, "Подключение");
        try
        {
            _needReact = false;
            await _serverConnectManager.Connect(host, port, Login ?? string.Empty, Password ?? string.Empty);
            ServerConnected = _serverConnectManager.ServerConnected;
            ServerChannels = _serverConnectManager.ServerChannels;
            OnPropertyChanged(nameof(ServerChannels));
            _connectedServerData = (host, port);

            if (ServerConnected)
            {
                SelectedChannel = _saveChannel is { } saved
                    ? ServerChannels.FirstOrDefault(ch => ch.CameraIndex == saved.channel)
                    : ServerChannels.FirstOrDefault();
                if (SelectedChannel != null && _saveChannel is { } stored && SelectedChannel.HasSecondStream)
                    SelectedChannel.UseSecondStream = stored.useSubStream;
                VisualConnector.ChangeStatus(ConnectionStatusType.Ok, "");
            }
            else
            {
                _saveSettingsProvider.ErrorSaveText ??= "Нет подключения к серверу";
                SelectedChannel = null;
            }
        }
        finally
        {
            _saveChannel = null;
            _needReact = true;
            _isConnectAction = false;
            _saveSettingsProvider.IsSaveBtnEnabled = true;
        }

        if (SelectedChannel != null)
            StartPlayer();
        else
        {
            VisualConnector.ChangeStatus(ConnectionStatusType.SourceNotSetup, "Источник не установлен");
            IsCanDebugMode = false;
            _toggleVirtualTesting?.Invoke(false);
        }
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == nameof(SelectedChannel) && _needReact && SelectedChannel != null)
            StartPlayer();
        if (propertyName == nameof(SelectedChannel))
            base.OnPropertyChanged(nameof(Is3DSource));
    }

    /// <summary>
    /// Writes the channel's source from the selection and plays the camera's stream.
    /// </summary>
    private void StartPlayer()
    {
        SetSource();
        if (_videoController.WebSocketStreamUse)
            return;
        _videoController.StopPlayer();
        _videoController.Initialize(new Uri(ChannelInfo.AnalyticsChannel.Source));
        _videoController.SetSubStream(SelectedChannel.UseSecondStream);
        _videoController.IsPause = false;
        UpdateWebSocketButtonState(false);
    }

    private void SetSource()
    {
        ChannelInfo.AnalyticsChannel.Source = BuildSource(_connectedServerData!.Value.host, _connectedServerData.Value.port,
            Login, Password, SelectedChannel.CameraIndex, SelectedChannel.UseSecondStream);
        _changeSource.Invoke();

        var original = ChannelInfo.AnalyticsChannel.GetChannelOriginal();
        if (!string.IsNullOrEmpty(original?.Source))
            _selectedChanelChanged.Invoke(ChannelInfo.AnalyticsChannel.Source == original.Source);
    }

    /// <summary>
    /// Debug mode is offered on an enabled channel whose saved source is the one shown (or just saved).
    /// </summary>
    public void UpdateWebSocketButtonState(bool afterSave)
    {
        var original = ChannelInfo?.AnalyticsChannel?.GetChannelOriginal();
        IsCanDebugMode = !string.IsNullOrEmpty(original?.Source) && ChannelInfo.AnalyticsChannel.IsEnabled
                         && (afterSave || original.Source == ChannelInfo.AnalyticsChannel.Source);
    }

    private void SaveSettingsProviderOnSaveSettings(object? sender, EventArgs e) => UpdateWebSocketButtonState(true);

    private void SelectedChannelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(Channel.UseSecondStream) || !_needReact)
            return;
        _videoController.SetSubStream(SelectedChannel.UseSecondStream);
        SetSource();
    }

    internal static string BuildSource(string host, ushort port, string login, string password, int cameraIndex, bool useSubstream)
    {
        var builder = new UriBuilder("telrerex", host, port, cameraIndex.ToString())
        {
            UserName = Uri.EscapeDataString(login ?? string.Empty),
            Password = Uri.EscapeDataString(password ?? string.Empty),
            Query = useSubstream ? "substream" : string.Empty,
        };
        return builder.Uri.ToString();
    }

    internal static (string? host, ushort port, string? login, string? password, int cameraIndex, bool useSubstream)? SourceParse(Uri uri)
    {
        var path = uri.AbsolutePath.Trim('/');
        if (!int.TryParse(path, out var cameraIndex))
            return null;
        uri.GetUsernamePassword(out var login, out var password);
        var useSubstream = uri.Query.TrimStart('?').Split('&').Contains("substream");
        return (uri.Host, (ushort)(uri.Port > 0 ? uri.Port : 7000), login, password, cameraIndex, useSubstream);
    }

    public override void Dispose()
    {
        _lifetime.Cancel();
        _lifetime.Dispose();
        if (_saveSettingsProvider != null)
            _saveSettingsProvider.SaveSettings -= SaveSettingsProviderOnSaveSettings;
        SelectedChannel = null;
        View.DataContext = null;
        base.Dispose();
    }
}
