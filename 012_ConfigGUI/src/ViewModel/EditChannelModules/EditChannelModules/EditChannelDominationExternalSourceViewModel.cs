/*
 * Configures a channel whose video comes from a channel on an external analytics server.
 * OnParameterInitialized unpacks the host's tuple parameter, stores the callbacks and controllers,
 * and calls Initialize. Initialize parses the saved source URI, fills in the credentials,
 * reconnects to the saved address if there is one, and always starts a timed server discovery.
 * Both connect paths end in ConnectAsync, which fills the channel lists and selects a channel.
 * SetSource then writes a URI built from the connected host and port, the credentials, the channel
 * index and the stream options back into the channel's Source. Changing the login, password or
 * server drops the connection, and the two action flags keep connects and disconnects from
 * overlapping.
 */
using ConfigGUI.Helpers;
using ConfigGUI.Model.Data;
using ConfigGUI.Model.Video;
using static ConfigGUI.Model.Video.RealtimeControllerBase;
using ConfigGUI.Services;
using ConfigGUI.View.EditChannelModules.ChannelSource;
using ConfigGUI.ViewModel.Base;
using TelreRex;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Discovery;
using DiscoveredServer = TelreRex.Discovery.DiscoveredServer;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Utils;
using ConfigGUI.View.EditChannelModules.ChannelSource;
using ConfigGUI.ViewModel;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK.Http;
using DataModel = ConfigGUI.Model.Data.DataModel;
using Channel = ConfigGUI.Model.Video.Channel;
using ReactionOnPinStateSettings = ConfigGUI.Model.Data.ReactionOnPinStateSettings;
using TelreRex.UICommon;

namespace ConfigGUI.ViewModel.EditChannelModules.EditChannelModules;

public class EditChannelDominationExternalSourceViewModel : HttpServiceViewModel<EditChannelDominationExternalSource, DataModel>
{
    /// <summary>
    /// Serializes the SelectedChannel branch of OnPropertyChanged, which resubscribes handlers and
    /// restarts the player.
    /// </summary>
    private readonly object _locker = new object();
    /// <summary>
    /// Holds the property-change subscriptions on the selected channel. The SelectedChannel setter
    /// removes the old channel's subscriptions, and Dispose disposes the service.
    /// </summary>
    private readonly SubscriptionService _subscriptionsService = new SubscriptionService();

    private IVideoControllerManager _videoController;
    private Action<bool> _toggleVirtualTesting;

    /// <summary>
    /// While true, a change to Login, Password or SelectedServer triggers a disconnect. Dispose
    /// clears it so that tearing down state starts no disconnect.
    /// </summary>
    private bool _needReact = true;

    private ObservableCollection<FoundServer> _foundServers;
    private string _login;
    private string _password;
    private FoundServer _selectedServer;
    private bool _serverConnected;
    private Channel _selectedChannel;
    private Channel _selectedReactionTriggeringChannel;
    private Pin _selectedReactionTriggeringPin;
    /// <summary>
    /// Channel index, substream flag and inner flag parsed from the saved source. While it is set,
    /// the SelectedChannel setter leaves UseSecondStream alone and ConnectAsync restores this
    /// channel instead of picking the first one. It is cleared when a connect fails or finishes.
    /// </summary>
    private (int, bool, bool)? _saveChannel;

    private Action _changeSource;
    private Action<bool> _selectedChanelChanged;

    private ISaveSettingsProvider _saveSettingsProvider;
    /// <summary>
    /// Times out discovery after five seconds; Dispose can cancel it sooner.
    /// </summary>
    private  CancellationTokenSource _ctsDiscover;
    private  CancellationTokenSource _ctsConnectServer;

    /// <summary>
    /// Re-entrance guard for DisconnectServerAsync; it is reset in its finally block.
    /// </summary>
    private bool _isDisconnectAction;
    /// <summary>
    /// Re-entrance guard shared by ConnectServerAsync and ConnectServer, so only one connect
    /// attempt runs at a time.
    /// </summary>
    private volatile bool _isConnectAction;

    /// <summary>
    /// Host and port text of the last connect attempt, which ConstructUriBuilder requires.
    /// ConnectAsync sets it before checking whether the connection succeeded, and each connect
    /// entry point resets it to null first.
    /// </summary>
    private (string, string)? _connectedServerData;

    private bool _reactionIsEnabled;

    private ServerConnectManager _serverConnectManager;

    /// <summary>
    /// The connect command runs ConnectServerAsync under TaskWatcher with an error caption; no
    /// can-execute predicate is passed.
    /// </summary>
    public EditChannelDominationExternalSourceViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        FoundServers = [];
        ServerChannels = [];
        ConnectServerCommand = new CommandHandler(() => TaskWatcher.Watch(ConnectServerAsync(), "Connect to Server Error"), null);
    }

    public IVisualConnector VisualConnector { get; private set; }

    /// <summary>
    /// Evaluates to false when no channel is selected, because the null-conditional yields null and
    /// null is not equal to true.
    /// </summary>
    public bool Is3DSource => this._selectedChannel?.Is3DChannel() == true;

    public ObservableCollection<FoundServer> FoundServers
    {
        get => this._foundServers;
        set => RaisePropertyChanged(ref this._foundServers, value);
    }

    public string Login
    {
        get => this._login;
        set => this.RaisePropertyChanged(ref this._login, value);
    }

    public string Password
    {
        get => this._password;
        set => this.RaisePropertyChanged(ref this._password, value);
    }

    /// <summary>
    /// Unlike the other setters, this one raises the notification even when the same server is
    /// assigned again, so reselecting a server still reaches the disconnect in OnPropertyChanged.
    /// </summary>
    public FoundServer SelectedServer
    {
        get => this._selectedServer;
        set
        {
            this._selectedServer = value;
            OnPropertyChanged(nameof(SelectedServer));
        }
    }

    public bool ServerConnected
    {
        get => this._serverConnected;
        set => RaisePropertyChanged(ref this._serverConnected, value);
    }

    public ObservableCollection<Channel> ServerChannels { get; private set; }

    public ObservableCollection<Channel> ServerChannelsWithPin { get; private set; }

    /// <summary>
    /// Ignores equal values, then drops the old channel's subscriptions before switching. When no
    /// saved channel is pending, the second stream is turned on whenever the channel offers one.
    /// Raising the notification runs the subscribe and player logic in OnPropertyChanged.
    /// </summary>
    public Channel SelectedChannel
    {
        get => this._selectedChannel;
        set
        {
            if (Equals(this._selectedChannel, value)) return;

            if (this._selectedChannel is not null) _subscriptionsService.Unsubscribe(this._selectedChannel);

            this._selectedChannel = value;
            if (this._selectedChannel is not null && !this._saveChannel.HasValue)
                this._selectedChannel.UseSecondStream = this._selectedChannel.HasSecondStream;
            if (this._selectedChannel is not null  && !this._saveChannel.HasValue)
                this._selectedChannel.WithInnerHost = this._selectedChannel.WithInnerHost;

            var is3DSource = this._selectedChannel.Is3DChannel();
            // The video controller's 3D state follows the new channel before any listener reacts
            // to the change.
            this._videoController.TryUpdate3DState(is3DSource);

            OnPropertyChanged(nameof(SelectedChannel));
        }
    }

    public Channel SelectedReactionTriggeringChannel
    {
        get => this._selectedReactionTriggeringChannel;
        set => this.RaisePropertyChanged(ref this._selectedReactionTriggeringChannel, value);
    }

    public Pin SelectedReactionTriggeringPin
    {
        get => this._selectedReactionTriggeringPin;
        set => this.RaisePropertyChanged(ref this._selectedReactionTriggeringPin, value);
    }

    public bool ReactionIsEnabled
    {
        get => this._reactionIsEnabled;
        set => this.RaisePropertyChanged(ref this._reactionIsEnabled, value);
    }

    public ICommand ConnectServerCommand { get; }

    /// <summary>
    /// Comes from the tuple parameter; every source read and write in this class goes through its
    /// AnalyticsChannel.
    /// </summary>
    private ChannelInfo ChannelInfo { get; set; }

    private void Initialize()
    {
        var source = this.ChannelInfo.AnalyticsChannel.Source;
        // Assigning Login and Password raises change notifications that call
        // DisconnectServerAsync. With nothing connected yet, that call only disables the save
        // button.
        Login = "guest";
        Password = "guest";

        this._changeSource.Invoke();
        try
        {
            if (string.IsNullOrWhiteSpace(source)) throw new ArgumentException("source empty");
            // A parse result of null returns without connecting, but the finally block below still
            // starts discovery.
            var parseResult = SourceParse(new Uri(source));

            if (parseResult == null) return;
            var (ip, port, login, password, channel, useSub, inner) = parseResult.Value;
            Login = login;
            Password = password;

            if (!string.IsNullOrWhiteSpace(ip))
            {
                // при наличии сохраненного ip порта
                View.FoundServersComboBox.Text = $"{ip}:{port}";
                this._saveChannel = (channel, useSub, inner);
                // ConnectServer is async void, so Initialize continues to AutoSearch without
                // waiting for the connection.
                ConnectServer(ip, port);
            }
        }
        catch
        {
            this.VisualConnector.ChangeStatus(ConnectionStatusType.SourceNotSetup, "Источник не установлен");
        }
        finally
        {
            // Runs in finally, so discovery starts after a successful parse, an early return or an
            // exception alike.
            AutoSearch();
        }
    }

    /// <summary>
    /// Clears the list and discovers servers until the five-second token expires or Dispose cancels
    /// it. Each find arrives through OnServerDiscovered, and the using statements dispose both the
    /// discovery service and the token source afterwards.
    /// </summary>
    private async void AutoSearch()
    {
        FoundServers.Clear();
        using var discoveryService = new TelreRexServerDiscovery();
        this._ctsDiscover = new CancellationTokenSource(TimeSpan.FromSeconds(5));
        using (this._ctsDiscover)
        {
            await discoveryService.DiscoverAsync(new ServerDiscoverySettings {OnServerDiscovered = OnServerDiscovered}, this._ctsDiscover.Token).ConfigureAwait(true);
        }
    }

    /// <summary>
    /// The discovery callback is marshalled to the UI dispatcher because it changes a bound
    /// collection. Servers whose INN is already listed are skipped, and the rest are inserted in
    /// host order.
    /// </summary>
    private void OnServerDiscovered(DiscoveredServer discoveredServer)
    {
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            if (FoundServers.Any(s => s.Inn == discoveredServer.INN)) return;

            var server = new FoundServer
            {
                Inn = discoveredServer.INN,
                Host = discoveredServer.Host,
                Port = discoveredServer.Port,
                Title = discoveredServer.Title
            };
            var index = GetServerIndexInsert(server);
            FoundServers.Insert(index, server);
            // A server is auto-selected only if none is selected and the combo box text is empty,
            // so an address restored by Initialize is not replaced.
            if (SelectedServer == null && string.IsNullOrWhiteSpace(View.FoundServersComboBox.Text)) SelectedServer = server;
        }, Array.Empty<object>());
    }

    /// <summary>
    /// Scans the list in a straight line with HostComparer. It returns the first index whose host
    /// compares greater, and a result of -1 moves the insertion point past that entry. Any other
    /// result leaves the insertion point as it is, so an equal host goes right after the last
    /// smaller one. Example: with hosts [A, C] and B to insert, A gives -1 and the index becomes 1;
    /// C gives 1 and the method returns 1.
    /// </summary>
    private int GetServerIndexInsert(FoundServer server)
    {
        int index = 0;
        var ipComparer = new HostComparer();
        for (var i = 0; i < FoundServers.Count; i++)
        {
            var compareResult = ipComparer.Compare(FoundServers[i].Host, server.Host);
            switch (compareResult)
            {
                case 1:
                    return i;
                case -1:
                    index = i + 1;
                    continue;
            }
        }

        return index;
    }

    /// <summary>
    /// Splits the URI into host, port, credentials, channel index and options. Port falls back to
    /// 7000 when Uri.Port is not positive, which is the case for a scheme with no default port. The
    /// path before '?' must parse as an integer. The options are '&amp;'-separated and matched
    /// case-insensitively, with unknown options ignored. Example: a URI with credentials a and b,
    /// host h, no port and path 2?inner&amp;foo gives (h, 7000, a, b, 2, false, true).
    /// </summary>
    private (string? IP, ushort Port, string? Login, string? Password, int Channel, bool UseSubStream, bool WithInner)? SourceParse(Uri uri)
    {
        try
        {
            string? host = uri.Host;
            // A missing host, an invalid channel or any exception yields null and not a partial
            // result.
            if (string.IsNullOrEmpty(host)) return null;

            ushort port = (ushort)(uri.Port > 0 ? uri.Port : 7000);

            uri.GetUsernamePassword(out string? login, out string? password);

            string pathAndQuery = uri.PathAndQuery.TrimStart('/');

            bool useSubStream = false;
            bool withInner = false;
            int channel;

            int queryIndex = pathAndQuery.IndexOf('?');
            if (queryIndex >= 0)
            {
                string channelPart = pathAndQuery.Substring(0, queryIndex);
                if (string.IsNullOrEmpty(channelPart) || !int.TryParse(channelPart, out channel)) return null;

                string queryPart = pathAndQuery.Substring(queryIndex + 1);
                string[] opts = queryPart.Split('&', StringSplitOptions.RemoveEmptyEntries);
                foreach (string opt in opts)
                {
                    string trimmed = opt.Trim();
                    if (trimmed.Equals("substream", StringComparison.OrdinalIgnoreCase)) useSubStream = true;
                    else if (trimmed.Equals("inner", StringComparison.OrdinalIgnoreCase)) withInner = true;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(pathAndQuery) || !int.TryParse(pathAndQuery, out channel)) return null;
            }

            return (host, port, login, password, channel, useSubStream, withInner);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Cancels the connect and discovery tokens first so no pending work keeps running. It then
    /// turns off reactions so clearing state triggers no disconnect. Finally it detaches the
    /// channel handler, disposes the subscriptions and unbinds the view before the base cleanup.
    /// </summary>
    public override void Dispose()
    {
        CancelOperation(ref this._ctsConnectServer);
        CancelOperation(ref this._ctsDiscover);

        this._needReact = false;

        if (this._selectedChannel is not null) this._selectedChannel.PropertyChanged -= SelectedChannelOnPropertyChanged;
        _subscriptionsService.Dispose();

        this._selectedServer = null;

        this._foundServers?.Clear();
        this._foundServers = null;
        View.DataContext = null;

        base.Dispose();
    }

    /// <summary>
    /// Parameter must have exactly this nested tuple shape, or the cast throws. Initialize runs
    /// last because it uses the callbacks, the visual connector and the server manager assigned
    /// here.
    /// </summary>
    protected override void OnParameterInitialized()
    {
        (ChannelInfo info, ISaveSettingsProvider provider, Action changeSource, Action<bool> selectedChanelChanged, Action<bool> isEditStateChanged, IVideoControllerManager videoController, IVisualConnector visualConnector, (IDebugModeController _, ServerConnectManager serverConnectManager, Action<bool> toggleVirtualTesting) ) = ((ChannelInfo, ISaveSettingsProvider, Action, Action<bool>, Action<bool>, IVideoControllerManager, IVisualConnector, (IDebugModeController, ServerConnectManager, Action<bool>)))Parameter;

        ChannelInfo = info;
    
        this._saveSettingsProvider = provider;
        this._changeSource = changeSource;
        this._selectedChanelChanged = selectedChanelChanged;
        this._videoController = videoController;
        this.VisualConnector = visualConnector;
        _serverConnectManager = serverConnectManager;
        _toggleVirtualTesting = toggleVirtualTesting;

        Initialize();
    }

    /// <summary>
    /// Reacts only when video becomes unavailable: it flags that there is no access and drops the
    /// server connection.
    /// </summary>
    private  async void VideoRealtimeController_AvailabilityChanged(object? sender, RealtimeControllerBase.AvailabilityChangedEventArgs e)
    {
        if (e.Available) return;

        _videoController.NoAccessToVideo = true;
        await DisconnectServerAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Lets outside code run the same side effects as an internal property change.
    /// </summary>
    public void RaisePropertyChanged(string? propertyName = null)
    {
        OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// Raises the base notification first so bindings update, then applies side effects for each
    /// property.
    /// </summary>
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        switch (propertyName)
        {
            case nameof(Login):
            case nameof(Password):
            case nameof(SelectedServer):
                // A credential or server change makes the current connection stale, so it is
                // dropped unless reactions are switched off.
                if (this._needReact) TaskWatcher.Watch(DisconnectServerAsync(), "Error server Disconect");
                break;

            case nameof(SelectedChannel):
                lock (_locker)
                {
                    if (SelectedChannel is not null)
                    {
                        // Both option toggles are watched so that SelectedChannelOnPropertyChanged
                        // can rebuild the source when one of them changes.
                        _subscriptionsService.SubscribeToPropertyChanged(SelectedChannel, nameof(SelectedChannel.WithInnerHost), SelectedChannelOnPropertyChanged);
                        _subscriptionsService.SubscribeToPropertyChanged(SelectedChannel, nameof(SelectedChannel.UseSecondStream), SelectedChannelOnPropertyChanged);
                    }
                    
                    // Skipped while IsConnect is set, because ConnectAsync sets up the player
                    // itself during a connect. This branch handles channels the user picks
                    // afterwards.
                    if (SelectedChannel != null && !IsConnect)
                    {
                        this._videoController.StopPlayer();
                        ClearVisual();
                        var uri = ConstructUriBuilder().Uri;
                        // With web-socket streaming, the player is not initialized here and no
                        // availability handler is attached; only the source is updated.
                        if (!this._videoController.WebSocketStreamUse)
                        {
                            this._videoController.Initialize(uri);
                            this._videoController.VideoRealtimeController.AvailabilityChanged += VideoRealtimeController_AvailabilityChanged;
                            if(SelectedChannel.UseSecondStream) this._videoController.SetSubStream(true);
                        }
                        SetSource();

                        this._videoController.TryUpdate3DState(Is3DSource);
                        
                        if(!_videoController.WebSocketStreamUse)
                        {
                            this._videoController.IsPause = false;   
                        }
                    }
                }

                break;
            case nameof(SelectedReactionTriggeringChannel):
                // Clearing the channel stores 0 as the triggering channel id.
                this.ChannelInfo.AnalyticsChannel.ReactionOnPinState.ChannelId = SelectedReactionTriggeringChannel?.CameraIndex ?? 0;
                break;
            case nameof(ReactionIsEnabled):
                this.ChannelInfo.AnalyticsChannel.ReactionOnPinState.IsEnabled = ReactionIsEnabled;
                break;
            case nameof(SelectedReactionTriggeringPin):
                this.ChannelInfo.AnalyticsChannel.ReactionOnPinState.PinId = SelectedReactionTriggeringPin?.PinIndex ?? 0;
                // A cleared pin falls back to pin 0 of type In.
                this.ChannelInfo.AnalyticsChannel.ReactionOnPinState.PinType = SelectedReactionTriggeringPin?.PinType ?? ReactionOnPinStateSettings.ChannelPinType.In;
                break;
        }
    }

    /// <summary>
    /// Disables saving even when nothing is connected. When connected, it detaches the availability
    /// handler, stops the player, waits 100 ms, then clears the visuals and the stored source. The
    /// host is notified through the dispatcher before the server manager is closed. The finally
    /// block always resets the guard and ServerConnected.
    /// </summary>
    private async Task DisconnectServerAsync()
    {
        if (this._isDisconnectAction) return;

        this._saveSettingsProvider.IsSaveBtnEnabled = false;
        if (!ServerConnected) return;
        try
        {
            this._isDisconnectAction = true;

            if (this._videoController.VideoRealtimeController != null) this._videoController.VideoRealtimeController.AvailabilityChanged -= VideoRealtimeController_AvailabilityChanged;
            this._videoController.StopPlayer();
            await Task.Delay(100).ConfigureAwait(true);
            ClearVisual();

            this.ChannelInfo.AnalyticsChannel.Source = null;

            Application.Current.Dispatcher.Invoke(this._changeSource);

            this._serverConnectManager.Close();
        }
        finally
        {
            this._isDisconnectAction = false;
            ServerConnected = false;
        }
    }

    private async Task ConnectServerAsync()
    {
        if(this._isConnectAction) return;
        this._isConnectAction = true;
        // Clears old messages and disables saving so the state shown matches a fresh attempt.
        this._saveSettingsProvider.ErrorSaveText = null;
        this._saveSettingsProvider.SuccesSaveText = null;
        this._saveSettingsProvider.IsSaveBtnEnabled = false;
        ServerConnected = false;
        _connectedServerData = null;
        ClearVisual();
        this.VisualConnector.ChangeStatus(ConnectionStatusType.Connecting, "Подключение");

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
                    port = Convert.ToUInt16(splitData[1]);
                }
                catch
                {
                    this._saveSettingsProvider.ErrorSaveText = "Порт задан неверно";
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
            // Any error text left after the attempt marks the source as not set up and switches
            // virtual testing off through the dispatcher.
            if (!string.IsNullOrWhiteSpace(this._saveSettingsProvider.ErrorSaveText))
            {
                this.VisualConnector.ChangeStatus(ConnectionStatusType.SourceNotSetup, "Источник не установлен");
                Application.Current.Dispatcher.Invoke(this._toggleVirtualTesting, false);
            }

            this._isConnectAction = false;
        }
    }

    /// <summary>
    /// Same sequence as ConnectServerAsync, but the host and port are given directly; Initialize
    /// uses it with values from the saved source.
    /// </summary>
    private async void ConnectServer(string host, ushort port)
    {
        if (this._isConnectAction) return;
        this._isConnectAction = true;
        this._saveSettingsProvider.ErrorSaveText = null;
        this._saveSettingsProvider.SuccesSaveText = null;
        this._saveSettingsProvider.IsSaveBtnEnabled = false;
        ServerConnected = false;
        _connectedServerData = null;
        ClearVisual();
        this.VisualConnector.ChangeStatus(ConnectionStatusType.Connecting, "Подключение");

        try
        {
            await ConnectAsync(host, port).ConfigureAwait(true);
        }
        finally
        {
            if (!string.IsNullOrWhiteSpace(this._saveSettingsProvider.ErrorSaveText))
            {
                this.VisualConnector.ChangeStatus(ConnectionStatusType.SourceNotSetup, "Источник не установлен");
                Application.Current.Dispatcher.Invoke(this._toggleVirtualTesting, false);
            }

            this._isConnectAction = false;
        }
    }

    /// <summary>
    /// Sets IsConnect so the SelectedChannel branch of OnPropertyChanged stays out of the way, and
    /// replaces null credentials with empty strings. The manager's collections replace the bound
    /// lists, so change notifications are raised by hand.
    /// </summary>
    private async Task ConnectAsync(string host, ushort port)
    {
        IsConnect = true;
        Login ??= string.Empty;
        Password ??= string.Empty;

        await this._serverConnectManager.Connect(host, port, Login, Password);
        ServerChannels = this._serverConnectManager.ServerChannels;
        ServerConnected = this._serverConnectManager.ServerConnected;
        ServerChannelsWithPin = this._serverConnectManager.ServerChannelsWithPin;
        OnPropertyChanged(nameof(ServerChannels));
        OnPropertyChanged(nameof(ServerChannelsWithPin));

        _connectedServerData = (host, port.ToString());
        // A failed connection discards the saved channel and re-enables saving.
        if (!ServerConnected)
        {
            IsConnect = false;
            this._saveChannel = null;
            this._saveSettingsProvider.IsSaveBtnEnabled = true;
            return;
        }

        const int delay = 100;

        if (ServerChannels.Count != 0)
        {
            await Task.Delay(delay).ConfigureAwait(true);
            // With no saved channel, the first server channel is selected only if none is selected
            // yet. The player is set up here because IsConnect suppresses the usual handler.
            if (!this._saveChannel.HasValue)
            {
        
                if (SelectedChannel == null)
                {
                    SelectedChannel = ServerChannels.FirstOrDefault();

                    this._videoController.StopPlayer();
                    this._videoController.TryUpdate3DState(false);
                    var builder = ConstructUriBuilder();

                    var uriSource = builder.Uri;

                    if (!this._videoController.WebSocketStreamUse)
                    {
                        this._videoController.Initialize(uriSource);
                        this._videoController.VideoRealtimeController.AvailabilityChanged += VideoRealtimeController_AvailabilityChanged;

                        if (SelectedChannel?.HasSecondStream == true)
                            SelectedChannel.UseSecondStream = true;
                    
                        this._videoController.IsPause = false;
                    }
                    
                    
                    SetSource();

                }
            }
            else
            {
                var (channelId, useSubStream, withInner) = this._saveChannel.Value;
                try
                {
                    // First throws when no listed channel has the saved index, which leads to the
                    // catch.
                    SelectedChannel = ServerChannels.First(ch => ch.CameraIndex == channelId);
                    if (!this._videoController.WebSocketStreamUse)
                    {
                        if (SelectedChannel.UseSecondStream) this._videoController.SetSubStream(true);
                    }

                    SetSource();
                }
                catch
                {
                    // Builds a placeholder from the server's raw channel data and marks the video
                    // as not accessible. Names and pin captions fall back to 1-based numbers, so
                    // an unnamed channel with ID 4 shows number 5. If the raw data has no such
                    // channel either, the selection is cleared.
                    _videoController.NoAccessToVideo = true;

                    var server = _serverConnectManager.Server;

                    var channelRaw = server.Channels
                        .FirstOrDefault(ch => ch.ChannelID == channelId);
                    if (channelRaw is not null)
                    {
                        var tmpCannel = new Channel()
                        {
                            Name = string.IsNullOrWhiteSpace(channelRaw.Name) ? $"Камера {channelRaw.ChannelID + 1}" : channelRaw.Name,
                            CameraIndex = channelRaw.ChannelID,
                            MediaType = channelRaw.MediaType,
                            HasSecondStream = channelRaw.HasSubstream,
                            InPins = new ObservableCollection<Pin>(channelRaw.Gpio.InPins
                                .Select((x, i) => new Pin(i, x.Caption ?? $"Вход {i + 1}", ReactionOnPinStateSettings.ChannelPinType.In))),
                            OutPins = new ObservableCollection<Pin>(channelRaw.Gpio.OutPins
                                .Select((x, i) => new Pin(i, x.Caption ?? $"Выход {i + 1}", ReactionOnPinStateSettings.ChannelPinType.Out)))
                        };

                        ServerChannels.Add(tmpCannel);
                        SelectedChannel = tmpCannel;
                    }
                    else
                    {
                        SelectedChannel = null;
                    }
                }

                // The saved substream flag is applied only if the channel has a second stream; the
                // inner flag is always applied.
                if (SelectedChannel is not null && SelectedChannel.HasSecondStream) SelectedChannel.UseSecondStream = useSubStream;
                if (SelectedChannel is not null) SelectedChannel.WithInnerHost = withInner;
            }
        
        }


        // Rewrites the source so it includes any flags restored above, then resumes playback.
        if (SelectedChannel != null)
        {
            SetSource();
            this._videoController.IsPause = false;
        }

        // Re-enables saving and reports OK. Clearing IsConnect and _saveChannel makes later
        // channel changes follow the normal user-driven path.
        this._saveSettingsProvider.IsSaveBtnEnabled = true;
        this.VisualConnector.ChangeStatus(ConnectionStatusType.Ok, "");
        IsConnect = false;
        _saveChannel = null;
    }

    /// <summary>
    /// Stores the URI built from the current state as the channel source and notifies the host.
    /// When the channel's original setup has a non-empty source, the callback receives whether the
    /// new source equals it. Exceptions, such as the one ConstructUriBuilder throws when nothing is
    /// connected, are logged and rethrown.
    /// </summary>
    private void SetSource()
    {
        try
        {
            var source = ConstructUriBuilder().ToString();
            this.ChannelInfo.AnalyticsChannel.Source = source;
            this._changeSource.Invoke();
            
            var originalSetup = this.ChannelInfo?.AnalyticsChannel?.GetChannelOriginal();
            if (!String.IsNullOrEmpty(originalSetup?.Source))
            {
                bool compareResult = this.ChannelInfo!.AnalyticsChannel.Source == originalSetup.Source;
                this._selectedChanelChanged.Invoke(compareResult);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Stops the main video and resets the status only when neither web-socket streaming nor a
    /// domination video connection is active.
    /// </summary>
    private void ClearVisual()
    {
        if (!this._videoController.WebSocketStreamUse && this._videoController.DominationVideoConnected == false)
        {
            this.VisualConnector.StopMainVideo();
            this.VisualConnector.ChangeStatus(ConnectionStatusType.Ok, "");
        }
    }

    private UriBuilder ConstructUriBuilder()
    {
        if (!this._connectedServerData.HasValue) throw new  Exception("_connectedServerData == null");

        return new UriBuilder()
        {
            Scheme = "telrerex",
            UserName = Uri.EscapeDataString(Login),
            Password = Uri.EscapeDataString(Password),
            Host = this._connectedServerData.Value.Item1,
            Port = Convert.ToUInt16(this._connectedServerData.Value.Item2),
            Path = SelectedChannel.CameraIndex.ToString(),
            Query = string.Join("&", new[] { SelectedChannel.UseSecondStream ? "substream" : null, SelectedChannel.WithInnerHost ? "inner" : null }.Where(o => o != null))
        };
    }

    /// <summary>
    /// A substream toggle switches the player stream and rewrites the source; an inner-host toggle
    /// only rewrites the source.
    /// </summary>
    private void SelectedChannelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Channel.UseSecondStream))
        {
            this._videoController.SetSubStream(SelectedChannel.UseSecondStream);
            SetSource();
        }

        if (e.PropertyName == nameof(Channel.WithInnerHost))
        {
            SetSource();
        }
    }
    
    /// <summary>
    /// Cancels the source unless it is already cancelled, disposes it, and sets the caller's field
    /// to null through the ref. Exceptions such as ObjectDisposedException, for a source already
    /// disposed elsewhere, are swallowed so Dispose can always continue.
    /// </summary>
    private static void CancelOperation(ref CancellationTokenSource? cancellationTokenSource)
    {
        if (cancellationTokenSource is null) return;
        
        try
        {
            if (!cancellationTokenSource.IsCancellationRequested) cancellationTokenSource.Cancel();
            cancellationTokenSource.Dispose();
        }
        catch
        {
            // ignored
        }

        cancellationTokenSource = null;
    }
}
