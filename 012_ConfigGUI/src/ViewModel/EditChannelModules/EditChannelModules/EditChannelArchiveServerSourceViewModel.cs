/*
 * Lets the user pick an archive server, connect to it with a login and password, choose a camera
 * channel, a playback speed and a start and end time, and turns that choice into the channel's
 * source URI string. Setup starts in OnParameterInitialized, which stores the callbacks and
 * services and calls Initialize; Initialize parses any stored source, reconnects to its server and
 * starts a short network discovery that fills FoundServers. ConnectAsync loads the server's
 * channels and restores or picks a channel. After that, OnPropertyChanged rebuilds the player and
 * the source whenever the channel, speed or times change. Changing the credentials or the server
 * disconnects. The _isConnectAction, _isDisconnectAction and IsConnect flags stop these paths from
 * re-entering one another.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ConfigGUI.Model.Data;
using ConfigGUI.Model.Video;
using ConfigGUI.Services;
using ConfigGUI.Utils;
using ConfigGUI.View.EditChannelModules.ChannelSource;
using ConfigGUI.ViewModel.Base;
using Config.GUI.Helpers.Wpf;
using TelreRex;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Discovery;
using static TelreRex.Analytics.Core.UriQueryExtensions;
using TelreRex.UICommon;
using Newtonsoft.Json;
using Action = System.Action;

namespace ConfigGUI.ViewModel.EditChannelModules.EditChannelModules;

public sealed class EditChannelArchiveServerSourceViewModel : HttpServiceViewModel<EditChannelArchiveServerSource, DataModel>
{
    private IVideoControllerManager _videoController;
    private IDebugModeController _debugModeController;
    private Action<bool> _toggleVirtualTesting;
    private ObservableCollection<FoundServer> _foundServers;
    private string _login;
    private string _password;
    private FoundServer _selectedServer;
    private bool _isCanDebugMode;
    private bool _serverConnected;
    private Channel _selectedChannel;
    private SourceArchiveSpeed _selectedArchiveSpeed;
    private DateTime _selectedStartTime;
    private DateTime _selectedEndTime;
    /// <summary>
    /// Camera index and substream flag taken from the stored source; ConnectAsync uses it to
    /// restore that channel and clears it once the connection attempt ends.
    /// </summary>
    private (int channel, bool useSubStream)? _saveChannel;
    private Action _changeSource;
    private Action<bool> _selectedChanelChanged;
    private Action<bool> _changeDebugMode;
    private ISaveSettingsProvider _saveSettingsProvider;
    /// <summary>
    /// Runs AutoSearch 100 ms after each Invoke and is cancelled through _lifetime when the view
    /// model is disposed.
    /// </summary>
    private readonly DelayedAsyncAction<int> _autoSearch;
    private readonly CancellationTokenSource _lifetime;
    /// <summary>
    /// Set to 1 by Interlocked.Exchange in Dispose, so the teardown runs once even if Dispose is
    /// called more than once.
    /// </summary>
    private int _disposed;
    private bool _isDisconnectAction;
    /// <summary>
    /// Guards both connect paths against a second overlapping attempt; it is read and written from
    /// async continuations, hence volatile.
    /// </summary>
    private volatile bool _isConnectAction;
    /// <summary>
    /// Host and port of the last connect attempt; ConstructUriBuilder throws while this is null, so
    /// no URI can be built before ConnectAsync has run.
    /// </summary>
    private (string host, string port)? _connectedServerData;
    private ServerConnectManager _serverConnectManager;
    private const string DefaultDateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.FFF";

    /// <summary>
    /// Serialises the player rebuild in OnPropertyChanged so two property changes cannot stop and
    /// reinitialise the player at the same time.
    /// </summary>
    private readonly object _locker = new object();
    private readonly SubscriptionService _subscriptionsService = new SubscriptionService();
    /// <summary>
    /// Cleared in Dispose so later Login, Password or SelectedServer changes no longer start a
    /// disconnect.
    /// </summary>
    private bool _needReact = true;

    private IVisualConnector VisualConnector { get; set; }

    public ObservableCollection<FoundServer> FoundServers
    {
        get => _foundServers;
        private set => this.RaisePropertyChanged(ref _foundServers, value, nameof(FoundServers));
    }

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

    /// <summary>
    /// The setter raises a change even when the value is the same, so reselecting a server still
    /// reaches the disconnect branch in OnPropertyChanged.
    /// </summary>
    public FoundServer SelectedServer
    {
        get => _selectedServer;
        set
        {
            _selectedServer = value;
            OnPropertyChanged(nameof(SelectedServer));
        }
    }

    public bool IsCanDebugMode
    {
        get => _isCanDebugMode;
        set
        {
            // The _changeDebugMode callback runs only on a real change, so repeated calls to
            // UpdateWebSocketButtonState with the same result stay silent.
            if (Equals(_isCanDebugMode, value))
                return;
            _isCanDebugMode = value;
            OnPropertyChanged(nameof(IsCanDebugMode));
            _changeDebugMode?.Invoke(IsCanDebugMode);
        }
    }

    public bool ServerConnected
    {
        get => _serverConnected;
        private set => this.RaisePropertyChanged(ref _serverConnected, value, nameof(ServerConnected));
    }

    public ObservableCollection<Channel> ServerChannels { get; private set; }

    public ObservableCollection<Channel> ServerChannelsWithPin { get; private set; }

    public Channel SelectedChannel
    {
        get => _selectedChannel;
        set
        {
            // Before the new channel is stored, the substream subscription of the old channel is
            // removed. When no stored channel is being restored, the new channel starts on its
            // second stream whenever it has one; during a restore, ConnectAsync applies the stored
            // flag afterwards.
            if (Equals(_selectedChannel, value))
                return;
            if (_selectedChannel != null)
                _subscriptionsService.Unsubscribe(_selectedChannel);
            _selectedChannel = value;
            if (_selectedChannel != null && !_saveChannel.HasValue)
                _selectedChannel.UseSecondStream = _selectedChannel.HasSecondStream;
            OnPropertyChanged(nameof(SelectedChannel));
        }
    }

    public SourceArchiveSpeed SelectedArchiveSpeed
    {
        get => _selectedArchiveSpeed;
        set => this.RaisePropertyChanged(ref _selectedArchiveSpeed, value, nameof(SelectedArchiveSpeed));
    }

    public DateTime SelectedStartTime
    {
        get => _selectedStartTime;
        set => this.RaisePropertyChanged(ref _selectedStartTime, value, nameof(SelectedStartTime));
    }

    public DateTime SelectedEndTime
    {
        get => _selectedEndTime;
        set => this.RaisePropertyChanged(ref _selectedEndTime, value, nameof(SelectedEndTime));
    }

    public ICommand ConnectServerCommand { get; }

    public ICommand FoundServerTextChangedCommand { get; }

    private ChannelInfo ChannelInfo { get; set; }

    public EditChannelArchiveServerSourceViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        FoundServers = new ObservableCollection<FoundServer>();

        ServerChannels = new ObservableCollection<Channel>();
        
        // Each command runs its async work through TaskWatcher with an error label instead of
        // awaiting it. Editing the server text disconnects, so a reconnect always starts from a
        // closed connection.
        ConnectServerCommand = new CommandHandler(() => TaskWatcher.Watch(ConnectServerAsync(), "Connect to Server Error"));
        FoundServerTextChangedCommand =  new CommandHandler(() => TaskWatcher.Watch(DisconnectServerAsync(), "Error server Disconect"));

        _lifetime = new CancellationTokenSource();
        _autoSearch = new DelayedAsyncAction<int>(AutoSearch, TimeSpan.FromMilliseconds(100), _lifetime.Token);
    }
    
    public override void Dispose()
    {
        // The first call swaps 0 for 1 and goes on; any later call sees 1 and returns at once.
        if (Interlocked.Exchange(ref _disposed, 1) != 0)
            return;
        
        // Cancelling the lifetime token stops any pending or running discovery before the search
        // action itself is disposed.
        _lifetime.Cancel();
        _lifetime.Dispose();
        _autoSearch.Dispose();
        
        
        // Detaches the handler that OnParameterInitialized attached, so the save provider no
        // longer calls into this disposed instance.
        _saveSettingsProvider.SaveSettings -= SaveSettingsProviderOnSaveSettings;
        _needReact = false;
        if (_selectedChannel != null)
            _selectedChannel.PropertyChanged -= SelectedChannelOnPropertyChanged;
        
        _subscriptionsService.Dispose();
        _selectedServer = null;
        _foundServers.Clear();
        _foundServers = null;
        View.DataContext = null;
        base.Dispose();
    }

    private void Initialize()
    {
        // Must run after OnParameterInitialized has set ChannelInfo, the callbacks and
        // VisualConnector, because every branch below uses them.
        string source = ChannelInfo.AnalyticsChannel.Source;
        
        // сбрасываем на логопароль заголовки по умолчанию
        Login = "guest";
        Password = "guest";
        
        // Setting Login and Password above also reaches OnPropertyChanged, but
        // DisconnectServerAsync only disables saving there, because ServerConnected is still
        // false.
        _changeSource.Invoke();
        
        try
        {
            // An empty source sets default values and then throws on purpose, so the catch below
            // reports the source as not set up.
            if (string.IsNullOrWhiteSpace(source))
            {
                SelectedArchiveSpeed = SourceArchiveSpeed.Speed1;
                SelectedStartTime = DateTime.Now.AddDays(-1);
                SelectedEndTime = DateTime.Now.AddHours(-1);
                throw new ArgumentException("source empty");
            }
            
            // new Uri throws on a malformed string, which also lands in the catch. A string that
            // parses as a URI but has no numeric camera path makes SourceParse return null and
            // takes the else branch, which sets defaults without a status change.
            var uriInfoResult = SourceParse(new Uri(source));
            if (uriInfoResult != null)
            {
                var (host, port, login, password, cameraIndex, useSubstream, speed, times) = uriInfoResult.Value;
                var (starttime, endtime) = times;
                
                Login = login!;
                Password = password!;
                SelectedArchiveSpeed = (SourceArchiveSpeed)speed;
                SelectedStartTime = starttime;
                SelectedEndTime = endtime;

                if (!string.IsNullOrWhiteSpace(host))
                {
                    var foundServersComboBox = View.FoundServersComboBox;
                    foundServersComboBox.Text = $"{host}:{port}";

                    // Stored before connecting so that ConnectAsync selects this camera instead of
                    // the first one, and so that the SelectedChannel setter leaves the substream
                    // flag alone.
                    _saveChannel = (cameraIndex, useSubstream);
                    
                    ConnectServer(host!, port);
                }
            }
            else
            {
                SelectedArchiveSpeed = SourceArchiveSpeed.Speed1;
                SelectedStartTime = DateTime.Now.AddDays(-1);
                SelectedEndTime = DateTime.Now.AddHours(-1);
            }
        } 
        catch
        {
            VisualConnector.ChangeStatus(ConnectionStatusType.SourceNotSetup, "Источник не установлен");
        }
        finally
        {
            // Discovery starts whether or not parsing worked, so the server list fills in either
            // case.
            _autoSearch.Invoke(0);
        }
    }

    /// <summary>
    /// Connects with a host and port that are already known, as used by Initialize. Apart from
    /// reading the combo box text, it follows the same steps as ConnectServerAsync, and the same
    /// _isConnectAction guard blocks the two from overlapping.
    /// </summary>
    private async void ConnectServer(string host, ushort port)
    {
        if (_isConnectAction)
            return;
        
        _isConnectAction = true;
        _saveSettingsProvider.ErrorSaveText = null;
        _saveSettingsProvider.SuccesSaveText = null;
        _saveSettingsProvider.IsSaveBtnEnabled = false;
        ServerConnected = false;
        _connectedServerData = default;
        ClearVisual();
        VisualConnector.ChangeStatus(ConnectionStatusType.Connecting, "Подключение");
        try
        {
            await ConnectAsync(host, port).ConfigureAwait(true);
        }
        finally
        {
            // An error text left by the connect step marks the source as not set up, turns debug
            // mode off and switches virtual testing off on the UI thread. Without an error, debug
            // availability is worked out again from the saved source.
            if (!string.IsNullOrWhiteSpace(_saveSettingsProvider.ErrorSaveText))
            {
                VisualConnector.ChangeStatus(ConnectionStatusType.SourceNotSetup, "Источник не установлен");
                IsCanDebugMode = false;
                Application.Current.Dispatcher.Invoke(_toggleVirtualTesting, false);
            }
            else
            {
                UpdateWebSocketButtonState(false);
            }
            _isConnectAction = false;
        }
    }

    /// <summary>
    /// Discovery runs for at most five seconds or until the view model is disposed, whichever comes
    /// first. Every list change is posted to the UI dispatcher, because FoundServers is bound to
    /// the view and discovery callbacks may come from other threads.
    /// </summary>
    private async Task AutoSearch(DelayedAsyncAction<int> sender, int args, CancellationToken cancellationToken)
    {
        _ = Application.Current.Dispatcher.BeginInvoke(FoundServers.Clear);
        using var discoveryService = new TelreRexServerDiscovery();
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
        using var composed = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeout.Token);
        
        try
        {
            await discoveryService.DiscoverAsync(
                new ServerDiscoverySettings
                {
                    OnServerDiscovered = discoveredServer =>
                    {
                        _ = Application.Current.Dispatcher.BeginInvoke(() =>
                        {
                            // Servers are deduplicated by Inn, so a server announced twice is
                            // listed once even if its host differs.
                            if (FoundServers.Any(s => s.Inn == discoveredServer.INN))
                                return;
                            
                            var server = new FoundServer
                            {
                                Inn = discoveredServer.INN,
                                Host = discoveredServer.Host,
                                Port = discoveredServer.Port,
                                Title = discoveredServer.Title
                            };

                            // Inserting at a computed index keeps the list ordered by host without
                            // sorting it again.
                            int index = GetServerIndexInsert(FoundServers, server);
                            FoundServers.Insert(index, server);

                            var foundServersComboBox = View.FoundServersComboBox;
                            // The first server found is selected automatically only when nothing
                            // is selected and the user has typed nothing, so a restored or typed
                            // address is never replaced.
                            if (SelectedServer == null && string.IsNullOrWhiteSpace(foundServersComboBox.Text))
                                SelectedServer = server;
                        });
                    }
                }, composed.Token).ConfigureAwait(true);
        }
        catch (OperationCanceledException)
        {
            // Ignore
        }
        catch (Exception)
        {
        }
    }

    protected override void OnParameterInitialized()
    {
        // Parameter must be exactly this eight-part tuple, with the last part a nested tuple of
        // three; any other shape makes the cast throw.
        var parameters = ((
        		ChannelInfo channelInfo,
        		ISaveSettingsProvider saveSettingsProvider,
        		Action changeSourceAction,
        		Action<bool> changeSelectedChanelAction,
        		Action<bool> isCanDebugModeAction,
        		IVideoControllerManager videoController,
        		IVisualConnector visualConnector,
        		(IDebugModeController debugModeController, ServerConnectManager serverConnectManager,Action<bool> toggleVirtualTesting) tuple
		))Parameter;

        ChannelInfo = parameters.channelInfo;
        _saveSettingsProvider = parameters.saveSettingsProvider;
        // This subscription is removed in Dispose.
        _saveSettingsProvider.SaveSettings += SaveSettingsProviderOnSaveSettings;
        _changeSource = parameters.changeSourceAction;
        _selectedChanelChanged = parameters.changeSelectedChanelAction;
        _videoController = parameters.videoController;
        _changeDebugMode = parameters.isCanDebugModeAction;
        VisualConnector = parameters.visualConnector;
        _debugModeController = parameters.tuple.debugModeController;
        _serverConnectManager = parameters.tuple.serverConnectManager;
        _toggleVirtualTesting = parameters.tuple.toggleVirtualTesting;
        
        Initialize();
    }

    /// <summary>
    /// Only a loss of availability is handled: the controller is flagged as having no access to
    /// video and the server is disconnected.
    /// </summary>
    private async void VideoRealtimeController_AvailabilityChanged(object? sender, RealtimeControllerBase.AvailabilityChangedEventArgs e)
    {
        if (e.Available)
            return;
        
        _videoController.NoAccessToVideo = true;
        await DisconnectServerAsync().ConfigureAwait(false);
    }
    
    /// <summary>
    /// Routes outside notifications through the override below, so they trigger the same disconnect
    /// and rebuild reactions as the view model's own setters.
    /// </summary>
    public void RaisePropertyChanged(string? propertyName = null)
    {
        OnPropertyChanged(propertyName);
    }
    
    private void SaveSettingsProviderOnSaveSettings(object? sender, EventArgs e)
    {
        UpdateWebSocketButtonState(true);
    }
    
    /// <summary>
    /// Changes to the credentials or the server disconnect. Changes to the speed, the start time or
    /// the channel rebuild the player and the source. An end time change only rewrites the source
    /// string. The IsConnect checks keep ConnectAsync's own assignments from starting a rebuild
    /// while it is still running.
    /// </summary>
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        switch (propertyName)
        {
            case nameof(Login):
            case nameof(Password):
            case nameof(SelectedServer):
                if (_needReact)
                    TaskWatcher.Watch(DisconnectServerAsync(), "Error server Disconect");
                break;
            case nameof(SelectedArchiveSpeed):
            case nameof(SelectedStartTime):
            case nameof(SelectedChannel):
            {
                lock (_locker)
                {
                    // Skipped while ConnectAsync runs; ConnectAsync raises SelectedChannel again
                    // once IsConnect is false, and that raise runs this rebuild.
                    if (SelectedChannel != null && !IsConnect)
                    {
                        if (SelectedChannel != null)
                            _subscriptionsService.SubscribeToPropertyChanged(SelectedChannel, nameof(SelectedChannel.UseSecondStream),
                            SelectedChannelOnPropertyChanged);
                        
                        _videoController.StopPlayer();

                        ClearVisual();

                        var uriBuilder = ConstructUriBuilder();
                        var uriSource = uriBuilder.Uri;
                        // In websocket mode the player is not reinitialised or unpaused here; only
                        // the source string and the debug state are updated.
                        if (!_videoController.WebSocketStreamUse)
                        {
                            _videoController.Initialize(uriSource);
                            // The handler is attached on every rebuild and detached only in
                            // DisconnectServerAsync.
                            _videoController.VideoRealtimeController.AvailabilityChanged += VideoRealtimeController_AvailabilityChanged;

                            if (SelectedChannel.UseSecondStream)
                                _videoController.SetSubStream(true);
                        }
                        SetSource();

                        if (!_videoController.WebSocketStreamUse)
                        {
                            _videoController.IsPause = false;
                        }
                        
                        UpdateWebSocketButtonState(false);
                    }
                }

                break;
            }
            case nameof(SelectedEndTime):
                if (SelectedChannel != null && !IsConnect)
                {
                    SetSource();
                }

                break;
        }
    }

    private async Task DisconnectServerAsync()
    {
        // A disconnect already in progress makes this call return; otherwise saving is disabled
        // even when nothing is connected, which is the only effect in that case.
        if (_isDisconnectAction)
            return;

        _saveSettingsProvider.IsSaveBtnEnabled = false;
        if (!ServerConnected)
            return;

        try
        {
            _isDisconnectAction = true;

            if (_videoController.VideoRealtimeController != null)
                _videoController.VideoRealtimeController.AvailabilityChanged -= VideoRealtimeController_AvailabilityChanged;
            
            _videoController.StopPlayer();

            // Leaves the player 100 ms to stop before the visual is cleared and the source is
            // removed.
            await Task.Delay(100).ConfigureAwait(true);

            ClearVisual();

            // The source is cleared and the change is announced on the UI thread before the
            // connection is closed, so the channel never keeps a URI for a closed server.
            ChannelInfo.AnalyticsChannel.Source = null;
            Application.Current.Dispatcher.Invoke(_changeSource);

            _serverConnectManager.Close();
        }
        finally
        {
            _isDisconnectAction = false;
            // Reset in finally, so a failure while closing still leaves the view model marked as
            // disconnected.
            ServerConnected = false;
        }
    }

    private async Task ConnectServerAsync()
    {
        if (_isConnectAction)
            return;
        _isConnectAction = true;
        
        _saveSettingsProvider.ErrorSaveText = null;
        _saveSettingsProvider.SuccesSaveText = null;
        _saveSettingsProvider.IsSaveBtnEnabled = false;
        ServerConnected = false;
        _connectedServerData = default;
        
        ClearVisual();
        VisualConnector.ChangeStatus(ConnectionStatusType.Connecting, "Подключение");
        try
        {
            var comboBox = View.FoundServersComboBox;
            var serverString = comboBox.Text.Trim();
                
            var splitData = serverString.Split(':');
            string host;
            ushort port;
            if (splitData.Length == 2)
            {
                host = splitData[0];
                try
                {
                    // A port that is not a number or is above 65535 throws here. The error text
                    // set in the catch makes the finally block report the source as not set up.
                    port = Convert.ToUInt16(splitData[1]);
                }
                catch
                {
                    _saveSettingsProvider.ErrorSaveText = "Порт задан неверно";
                    return;
                }
            }
            else
            {
                host = serverString;
                port = 7000;
            }

            await ConnectAsync(host, port).ConfigureAwait(true);
        }
        finally
        {
            if (!string.IsNullOrWhiteSpace(_saveSettingsProvider.ErrorSaveText))
            {
                VisualConnector.ChangeStatus(ConnectionStatusType.SourceNotSetup, "Источник не установлен");
                IsCanDebugMode = false;
                Application.Current.Dispatcher.Invoke(_toggleVirtualTesting, false);
            }
            else
            {
                UpdateWebSocketButtonState(false);
            }
            _isConnectAction = false;
        }
    }

    /// <summary>
    /// Connects, copies the server's channel lists, then restores the stored channel or picks the
    /// first one, and finally publishes the source. IsConnect stays true throughout, so the
    /// property changes made here do not start OnPropertyChanged's rebuild.
    /// </summary>
    private async Task ConnectAsync(string host, ushort port)
    {
        IsConnect = true;

        // The connect manager always receives strings, never null credentials.
        Login ??= string.Empty;
        Password ??= string.Empty;
        
        await _serverConnectManager.Connect(host, port, Login, Password);

        ServerChannels = _serverConnectManager.ServerChannels;
        ServerConnected = _serverConnectManager.ServerConnected;
        ServerChannelsWithPin = _serverConnectManager.ServerChannelsWithPin;

        OnPropertyChanged(nameof(ServerChannels));
        OnPropertyChanged(nameof(ServerChannelsWithPin));

        // Recorded even when the connection fails, so ConstructUriBuilder can still run
        // afterwards.
        _connectedServerData = (host, port.ToString());
        
        if (!ServerConnected)
        {
        	// On failure, saving is enabled again and the status is left unchanged.
        	IsConnect = false;
        	_saveChannel = null;
        	_saveSettingsProvider.IsSaveBtnEnabled = true;
        	return;
        }

        if (ServerChannels.Count != 0)
        {        
            // Waits briefly for the new channel lists to reach the view before a channel is
            // selected.
            await Task.Delay(100).ConfigureAwait(true);

            if (_saveChannel == null)
            {
                // A channel the user already selected is kept; only an empty selection falls back
                // to the first channel, and the player is started for it here.
                if (SelectedChannel == null)
                {
                    SelectedChannel = ServerChannels.FirstOrDefault();

                    _videoController.StopPlayer();

                    var builder = ConstructUriBuilder();
                    var uriSource = builder.Uri;

                    if (!_videoController.WebSocketStreamUse)
                    {
                        _videoController.Initialize(uriSource);
                        _videoController.VideoRealtimeController.AvailabilityChanged += VideoRealtimeController_AvailabilityChanged;

                        if (SelectedChannel?.HasSecondStream == true)
                            SelectedChannel.UseSecondStream = true;

                        _videoController.IsPause = false;
                    }
                    
                    SetSource();
                }
            }
            else
            {
                var channelId = _saveChannel.Value.channel;
                var useSubStream = _saveChannel.Value.useSubStream;

                try
                {
                    // First throws when the stored camera is not among the accessible channels,
                    // which sends control to the catch below.
                    SelectedChannel = ServerChannels.First(ch => ch.CameraIndex == channelId);
                    if (!_videoController.WebSocketStreamUse)
                    {
                        if (SelectedChannel.UseSecondStream)
                            _videoController.SetSubStream(true);
                    }

                    SetSource();
                    UpdateWebSocketButtonState(false);
                }
                catch
                {
                    _videoController.NoAccessToVideo = true;
                    // The stored camera is rebuilt from the server's raw channel list and added,
                    // so the saved selection survives even without video access. Its default name
                    // uses ChannelID plus one, so ID 0 gets the number 1.
                    var channelRaw = _serverConnectManager.Server.Channels.FirstOrDefault(ch => ch.ChannelID == channelId);
                    if (channelRaw != null)
                    {
                        var channel = new Channel
                        {
                            Name = string.IsNullOrWhiteSpace(channelRaw.Name) ? $"Камера {channelRaw.ChannelID + 1}" : channelRaw.Name,
                            CameraIndex = channelRaw.ChannelID,
                            MediaType = channelRaw.MediaType,
                            HasSecondStream = channelRaw.HasSubstream,
                            InPins = new ObservableCollection<Pin>(channelRaw.Gpio.InPins.Select((x, i) => new Pin(i, x.Caption ?? $"Вход {i + 1}", ReactionOnPinStateSettings.ChannelPinType.In))),
                            OutPins =
                                new ObservableCollection<Pin>(channelRaw.Gpio.OutPins.Select((x, i) =>
                                    new Pin(i, x.Caption ?? $"Выход {i + 1}", ReactionOnPinStateSettings.ChannelPinType.Out)))
                        };
                        ServerChannels.Add(channel);
                        SelectedChannel = channel;
                    }
                    else
                    {
                        SelectedChannel = null;
                    }
                }

                // The stored substream flag is applied only when the channel actually has a second
                // stream.
                if (SelectedChannel != null && SelectedChannel.HasSecondStream)
                    SelectedChannel.UseSecondStream = useSubStream;
            }
        }
        
        if (SelectedChannel != null)
        {
            SetSource();
            _videoController.IsPause = false;
        }

        _saveSettingsProvider.IsSaveBtnEnabled = true;
        VisualConnector.ChangeStatus(ConnectionStatusType.Ok, "");
        IsConnect = false;
        _saveChannel = null;
        UpdateWebSocketButtonState(false);
        // Raised after IsConnect has been cleared, so OnPropertyChanged now runs the player
        // rebuild for the final selection.
        OnPropertyChanged(nameof(SelectedChannel));
    }
    
    /// <summary>
    /// Writes the URI built from the current selection into the channel and announces it. When the
    /// stored original channel has a source, it also reports whether the two strings are equal.
    /// Errors are written to the console and rethrown.
    /// </summary>
    private void SetSource()
    {
        try
        {
            string source = ConstructUriBuilder().ToString();
            ChannelInfo.AnalyticsChannel.Source = source;
            _changeSource.Invoke();

            var original = ChannelInfo?.AnalyticsChannel?.GetChannelOriginal();
            if (!string.IsNullOrEmpty(original?.Source))
            {
                var isSelected = ChannelInfo.AnalyticsChannel.Source == original.Source;
                _selectedChanelChanged.Invoke(isSelected);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Debug mode is offered only when the channel is enabled and its original has a source, and
    /// only if that source equals the current one or a save has just happened. Saving passes true
    /// because the original may not have caught up yet.
    /// </summary>
    private void UpdateWebSocketButtonState(bool afterSave)
    {
        if(ChannelInfo == null)
            IsCanDebugMode = false;
        else
        {
            if (ChannelInfo?.AnalyticsChannel == null)
                IsCanDebugMode = false;
        }
        
        if (ChannelInfo?.AnalyticsChannel != null)
        {
            var channelOriginal = ChannelInfo?.AnalyticsChannel?.GetChannelOriginal();
            if (string.IsNullOrEmpty(channelOriginal.Source))
                IsCanDebugMode = false;
            else
                IsCanDebugMode = (ChannelInfo.AnalyticsChannel.IsEnabled && (afterSave || (channelOriginal.Source == ChannelInfo?.AnalyticsChannel.Source)));
        }
    }

    private void ClearVisual()
    {
        // The main video is stopped only outside websocket mode and only when the controller
        // reports the video as explicitly not connected; an unknown state leaves it as it is.
        if (!_videoController.WebSocketStreamUse && _videoController.DominationVideoConnected.HasValue && !_videoController.DominationVideoConnected.Value)
        {
            VisualConnector.StopMainVideo();
            VisualConnector.ChangeStatus(ConnectionStatusType.Ok, "");
        }
    }

    /// <summary>
    /// Builds the archive URI: the credentials go in the user info, the camera index in the path,
    /// and the substream flag, scale, starttime and endtime in the query. With the substream flag
    /// on, the query starts with the bare word "substream", which SourceParse finds again by
    /// splitting on '&amp;'.
    /// </summary>
    private UriBuilder ConstructUriBuilder()
    {
        if (_connectedServerData == null)
            throw new Exception("_connectedServerData == null");
        
        var query = System.Web.HttpUtility.ParseQueryString(SelectedChannel.UseSecondStream ? @"substream" : string.Empty);
        
        // The speed enum is written as its numeric value, which SourceParse reads back as the
        // scale number.
        query.Add("scale", Convert.ToString((int)(byte)SelectedArchiveSpeed));
        // Times use a fixed layout with literal separators and up to three fraction digits,
        // dropping trailing zeros; SourceParse reads them back from the same keys.
        query.Add("starttime", Convert.ToString(SelectedStartTime.ToString(DefaultDateTimeFormat, CultureInfo.CurrentCulture)));
        query.Add("endtime", Convert.ToString(SelectedEndTime.ToString(DefaultDateTimeFormat, CultureInfo.CurrentCulture)));

        return new UriBuilder
        {
            Scheme = "telrerexarchive",
            UserName = Login,
            Password = Uri.EscapeDataString(Password),
            Host = _connectedServerData.Value.host,
            Port = Convert.ToUInt16(_connectedServerData.Value.port),
            Path = SelectedChannel.CameraIndex.ToString(),
            Query = query.ToString() ?? string.Empty,
        };
    }

    /// <summary>
    /// Attached through the subscription service when a rebuild runs. Switching the substream flag
    /// switches the player's stream and writes it into the source without a full player rebuild.
    /// </summary>
    private void SelectedChannelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Channel.UseSecondStream))
        {
            _videoController.SetSubStream(SelectedChannel.UseSecondStream);
            SetSource();
            UpdateWebSocketButtonState(false);
        }
    }
    
    /// <summary>
    /// Returns the position that keeps the list ordered by HostComparer. The index is returned at
    /// the first host that compares as 1 against the new one, and every host that compares as -1
    /// moves the slot past itself. For existing hosts A and C and a new host B: A gives -1, so i
    /// becomes 1; C gives 1, so 1 is returned. Results other than 1 or -1 leave i unchanged.
    /// </summary>
    private static int GetServerIndexInsert(IList<FoundServer> foundServers, FoundServer server)
    {
        int i = 0;
        var cmp = new HostComparer();
        for (int index = 0; index < foundServers.Count; index++)
        {
            var result = cmp.Compare(foundServers[index].Host, server.Host);
            if (result == 1)
                return index;
            if (result == -1)
                i = index + 1;
        }
        return i;
    }
    
    private static (string? host, ushort port, string? login, string? password, int cameraIndex, bool useSubstream, int speed, (DateTime starttime, DateTime endtime))? SourceParse(Uri uri)
    {
        try
        {
            var host = uri.Host;
            // A URI of an unregistered scheme with no explicit port reports -1, so it falls back
            // to port 7000, the same default as a typed address.
            var port = (ushort)(uri.Port > 0 ? uri.Port : 7000);
            uri.GetUsernamePassword(out var login, out var password);
            int cameraIndex;
            bool useSubstream;
            var substream = uri.PathAndQuery.TrimStart('/');
            int separatorIndex = substream.IndexOf(@"?");
            if (separatorIndex >= 0)
            {
                var substreamPart = substream.Substring(separatorIndex + 1);
                useSubstream = substreamPart.Split('&').Contains("substream");
                // The part before '?' must be a bare integer; a path such as "3/x" makes int.Parse
                // throw, and the method returns null.
                cameraIndex = int.Parse(substream.Substring(0, separatorIndex));
            }
            else
            {
                cameraIndex = int.Parse(substream);
                useSubstream = false;
            }
            
            // Fallback values are passed for missing keys: speed 1, a start one day back and an
            // end one hour back, the same as Initialize uses for an empty source.
            var speed = uri.ReadInteger("scale", 1);
            var starttime = uri.ReadDateTime("starttime", DateTime.Now.AddDays(-1));
            var endtime = uri.ReadDateTime("endtime", DateTime.Now.AddHours(-1));

            return (
                host, port, login, password, 
                cameraIndex, useSubstream, speed, (starttime, endtime));
        } 
        catch
        {
            return null;
        }
    }
}
