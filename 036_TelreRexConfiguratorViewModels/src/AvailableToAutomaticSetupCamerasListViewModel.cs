/*
 * Lists ONVIF cameras that a background discovery service reports as not yet set up, for display
 * and for dragging onto another view. StartPolling starts a timer that fetches the discovery
 * results every three seconds and also attaches one error observer to each server channel. Each
 * tick filters and sorts the cameras and, on the dispatcher thread, links each one to its matching
 * channel's error list, so the UI sees both the camera and any rendering errors for its host. The
 * list of server channel names is kept current through change notifications. CloseAsync tears all
 * of this down and disposes the discovery service.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows;
using GongSolutions.Wpf.DragDrop;
using MaterialDesignThemes.Wpf;
using Catel;
using Catel.Data;
using Catel.MVVM;
using Catel.Services;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Helpers;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Models.Servers;



namespace TelreRex.Configurator.ViewModels;

public class AvailableToAutomaticSetupCamerasListViewModel : ViewModelBase, IDragSource
{
    /// <summary>
    /// Cancelled in CloseAsync, which aborts any discovery request still running.
    /// </summary>
    private readonly CancellationTokenSource _lifetime;

    private readonly IVideoServer _server;
    private readonly IOnvifCamerasDiscoveryService _discoveryService;
    private readonly ISnackbarMessageQueue _messageQueue;
    private readonly IDispatcherService _dispatcherService;

    /// <summary>
    /// The list of channel names is rebuilt whenever a channel is added, removed or renamed.
    /// </summary>
    public static readonly PropertyData ServerChannelsNamesProperty = RegisterProperty<DiscoveredOnvifCamerasListViewModel, IReadOnlyList<string>>(x => x.ServerChannelsNames);
    public static readonly PropertyData DiscoveredCamerasProperty = RegisterProperty<AvailableToAutomaticSetupCamerasListViewModel, IReadOnlyList<AvailableOnvifCamera>>(x => x.DiscoveredCameras);
    public static readonly PropertyData CamsWithErrorsProperty = RegisterProperty<AvailableToAutomaticSetupCamerasListViewModel, int>(x => x.CamsWithErrors);
    public static readonly PropertyData ShowSearchProgressProperty = RegisterProperty<AvailableToAutomaticSetupCamerasListViewModel, bool>(x => x.ShowSearchProgress);
    public static readonly PropertyData IsDragSourceProperty = RegisterProperty<AvailableToAutomaticSetupCamerasListViewModel, bool>(x => x.IsDragSource);

    public IReadOnlyList<string> ServerChannelsNames
    {
        get { return GetValue<IReadOnlyList<string>>(ServerChannelsNamesProperty); }
        private set { SetValue(ServerChannelsNamesProperty, value); }
    }

    public IReadOnlyList<AvailableOnvifCamera> DiscoveredCameras
    {
        get { return GetValue<IReadOnlyList<AvailableOnvifCamera>>(DiscoveredCamerasProperty); }
        private set { SetValue(DiscoveredCamerasProperty, value); }
    }

    public int CamsWithErrors
    {
        get { return GetValue<int>(CamsWithErrorsProperty); }
        private set { SetValue(CamsWithErrorsProperty, value); }
    }

    public bool ShowSearchProgress
    {
        get { return GetValue<bool>(ShowSearchProgressProperty); }
        private set { SetValue(ShowSearchProgressProperty, value); }
    }

    public bool IsDragSource
    {
        get { return GetValue<bool>(IsDragSourceProperty); }
        set { SetValue(IsDragSourceProperty, value); }
    }

    /// <summary>
    /// Holds one observer per server channel. StartPolling creates them and StopPolling disposes
    /// them.
    /// </summary>
    private IReadOnlyList<VideoChannelStateObserver> _channelsErrorsSubscriptions =
        Array.Empty<VideoChannelStateObserver>();

    private Timer? _timer;

    private readonly ChangeNotificationWrapper _serverChannelsNotifications;
    /// <summary>
    /// Each slot is indexed by a channel's ChannelId. OnTick reads the slots through GetErrorsFor,
    /// so it relies on StartPolling having filled them first.
    /// </summary>
    private ObservableCollection<string>[] _errorsContainers;

    public AvailableToAutomaticSetupCamerasListViewModel(ConstructorArgs args, IDispatcherService dispatcherService)
    {
        if (args == null)
            throw new ArgumentNullException(nameof(args));

        _server = args.Server ?? throw new ArgumentNullException(nameof(args.Server));
        _discoveryService = args.DiscoveryService ?? throw new ArgumentNullException(nameof(args.DiscoveryService));
        _messageQueue = args.MessageQueue ?? throw new ArgumentNullException(nameof(args.MessageQueue));
        _dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));

        _lifetime = new CancellationTokenSource();
        DiscoveredCameras = Array.Empty<AvailableOnvifCamera>();
        // Starts with a snapshot of the names. The two handlers below replace it when the channel
        // collection or a channel's Name changes.
        ServerChannelsNames = _server.VideoChannels.Select(cam => cam.Name).ToArray();

        _serverChannelsNotifications = new ChangeNotificationWrapper(_server.VideoChannels);
        _serverChannelsNotifications.CollectionChanged += ServerChannelsNotificationsOnCollectionChanged;
        _serverChannelsNotifications.CollectionItemPropertyChanged +=
            ServerChannelsNotificationsOnCollectionItemPropertyChanged;
    }

    /// <summary>
    /// Unsubscribes the handlers before the wrapper drops its own subscriptions, so no refresh runs
    /// on a closing view model.
    /// </summary>
    protected override Task CloseAsync()
    {
        _serverChannelsNotifications.CollectionChanged -= ServerChannelsNotificationsOnCollectionChanged;
        _serverChannelsNotifications.CollectionItemPropertyChanged -=
            ServerChannelsNotificationsOnCollectionItemPropertyChanged;

        _serverChannelsNotifications.UnsubscribeFromAllEvents();

        StopPolling();
        // The timer is disposed before the token is cancelled, so no new tick starts. Cancelling
        // then ends any pending discovery call with an OperationCanceledException, and OnTick
        // reports that as a timeout.
        _lifetime.Cancel();
        _lifetime.Dispose();
        _discoveryService?.Dispose();

        return base.CloseAsync();
    }

    public void OnDiscoveryStarted()
    {
        ShowSearchProgress = true;
    }


    public void StartPolling()
    {
        OnDiscoveryStarted();
        // A due time of zero makes the first tick run at once. System.Threading.Timer does not
        // wait for a previous callback, so several discovery calls can be running at the same
        // time.
        _timer = new Timer(OnTick, null, TimeSpan.Zero, TimeSpan.FromSeconds(3));

        // The array length equals the channel count, and each channel is stored at its ChannelId.
        _errorsContainers = new ObservableCollection<string>[_server.VideoChannels.Count];
        _channelsErrorsSubscriptions = _server.VideoChannels.Select(channel =>
        {
            // Created with a capacity argument of 100.
            LimitedObservableCollection<string> errorsList = new LimitedObservableCollection<string>(100);
            _errorsContainers[channel.ChannelId] = errorsList;
            return channel.CreateStatisticObserver(new FrameRenderingReporter(message =>
            {
                // Reporter callbacks can arrive off the UI thread, so each message is added to the
                // bound collection through the dispatcher.
                _dispatcherService.BeginInvokeIfRequired(errorsList.Add, message);
            }, true));
        }).ToArray();
    }

    /// <summary>
    /// The observer array and _errorsContainers are left in place. A later StartPolling call
    /// replaces both.
    /// </summary>
    public void StopPolling()
    {
        foreach (VideoChannelStateObserver observer in _channelsErrorsSubscriptions)
        {
            observer.Dispose();
        }

        _timer?.Dispose();
    }

    /// <summary>
    /// Runs on a thread-pool thread. Each failure is shown in the snackbar and skips the update, so
    /// the list keeps its previous contents.
    /// </summary>
    private async void OnTick(object? state)
    {
        IReadOnlyList<DiscoveredOnvifCamera> cameras;

        try
        {
            // Each call gets a 10-second timeout, linked to the view-model lifetime so that
            // closing also cancels it.
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10)); 
            using var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeout.Token); 

            cameras = await _discoveryService
                .GetDiscoveredOnvifCamerasAsync(combined.Token)
                .ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            // Cancellation raised by the timeout and cancellation raised by CloseAsync both end up
            // in this branch.
            _messageQueue.Enqueue(Localization.GetDiscoveredCamerasError + ": " + Localization.ServerTimeoutError);
            return;
        }
        catch (TimeoutException)
        {
            _messageQueue.Enqueue(Localization.GetDiscoveredCamerasError + ": " + Localization.ServerTimeoutError);
            return;
        }
        catch (Exception ex)
        {
            _messageQueue.Enqueue(Localization.GetDiscoveredCamerasError + ": " + ex.Message);
            return;
        }

        // Bound properties are assigned on the dispatcher thread, because the await above used
        // ConfigureAwait(false).
        _dispatcherService.BeginInvokeIfRequired(() =>
        {
            // Keeps only cameras with a negative CamIndex and no HwConflict flag. Each one is
            // matched to the server channel whose Host equals its address, or -1 if none matches.
            DiscoveredCameras = cameras
                .Where(cam => cam.CamIndex < 0 && !cam.HwConflict)
                .Select(cam => new AvailableOnvifCamera
                (
                    cam.Address,
                    cam.Port,
                    cam.Name,
                    cam.HwAddr,
                    GetChannelIdFor(cam.Address),
                    GetErrorsFor(GetChannelIdFor(cam.Address))
                )).OrderBy(cam =>
                {
                    // If an address fails to parse, the bytes of IPAddress.Any are used instead,
                    // so the comparer always gets a byte array.
                    IPAddress.TryParse(cam.Address, out IPAddress? address);
                    return (address ?? IPAddress.Any).GetAddressBytes();
                }, new DiscoveredOnvifCamerasListViewModel.IPAddressBytesComparer())
                .ToArray();

            // Counts cameras whose channel error list holds at least one message at the time of
            // this tick.
            CamsWithErrors = DiscoveredCameras.Count(item => item.Errors != null && item.Errors.Count > 0);

            // Clears the progress indicator on the first successful update only. Later ticks leave
            // it unchanged.
            if (ShowSearchProgress)
                ShowSearchProgress = false;
        });
    }

    /// <summary>
    /// Returns the ChannelId of the first channel with this exact Host string, or -1 if no channel
    /// matches.
    /// </summary>
    private int GetChannelIdFor(string ipAddress)
    {
        return _server.VideoChannels.FirstOrDefault(channel => channel.Host == ipAddress)?.ChannelId ?? -1;
    }

    /// <summary>
    /// Returns the live collection rather than a copy, so new errors show up without another tick.
    /// An index of -1 or one outside the array returns null.
    /// </summary>
    private IReadOnlyList<string>? GetErrorsFor(int camIndex)
    {
        if (camIndex >= 0 && camIndex < _errorsContainers.Length)
            return _errorsContainers[camIndex];

        return null; // No error statistics available
    }

    private void ServerChannelsNotificationsOnCollectionChanged(object sender,
        System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        ServerChannelsNames = _server.VideoChannels.Select(cam => cam.Name).ToArray();
    }

    /// <summary>
    /// Only a change to Name rebuilds the list. Other channel property changes are ignored.
    /// </summary>
    private void ServerChannelsNotificationsOnCollectionItemPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName == nameof(IVideoChannel.Name))
            ServerChannelsNames = _server.VideoChannels.Select(cam => cam.Name).ToArray();
    }

    /// <summary>
    /// The dragged camera object itself becomes the drag data, and the drop target may copy or move
    /// it.
    /// </summary>
    void IDragSource.StartDrag(IDragInfo dragInfo)
    {
        dragInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
        dragInfo.Data = dragInfo.SourceItem;
    }

    bool IDragSource.CanStartDrag(IDragInfo dragInfo)
    {
        return true;
    }

    void IDragSource.Dropped(IDropInfo dropInfo)
    {
    }

    void IDragSource.DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
    {
    }

    void IDragSource.DragCancelled()
    {
    }

    /// <summary>
    /// Returning true tells the drag-drop handler that the exception has been handled.
    /// </summary>
    bool IDragSource.TryCatchOccurredException(Exception exception)
    {
        return true;
    }

    /// <summary>
    /// Groups the required dependencies. The constructor rejects any of them that is null.
    /// </summary>
    public class ConstructorArgs
    {
        public IVideoServer Server { get; }
        public IOnvifCamerasDiscoveryService DiscoveryService { get; }
        public ISnackbarMessageQueue MessageQueue { get; }

        public ConstructorArgs(IVideoServer server, IOnvifCamerasDiscoveryService discoveryService,
            ISnackbarMessageQueue messageQueue)
        {
            Server = server;
            DiscoveryService = discoveryService;
            MessageQueue = messageQueue;
        }
    }
}
