/*
 * Lists ONVIF cameras found by a discovery service. A timer refreshes the list every 3 seconds and
 * publishes the sorted results, counts and a subnet warning as Catel properties for the view. Each
 * poll runs on a thread-pool thread with a 10-second timeout linked to the view model's lifetime
 * token, then hands its results to the UI thread through the dispatcher. The server's channel
 * names are mirrored into ServerChannelsNames by watching the server's channel collection. Cameras
 * can be dragged out of the list or given a new IP through a dialog, and CloseAsync cancels the
 * lifetime token, stops the timer and disposes the discovery service.
 */
using Catel.Data;
using Catel.MVVM;
using Catel.Services;
using GongSolutions.Wpf.DragDrop;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Configurator.Services;
using TelreRex.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace TelreRex.Configurator.ViewModels
{
    public class DiscoveredOnvifCamerasListViewModel : ViewModelBase, IDragSource
    {
        /// <summary>
        /// Names of the server's video channels, rebuilt as a fresh array whenever the channel
        /// collection or any channel's Name changes.
        /// </summary>
        public static readonly PropertyData ServerChannelsNamesProperty = RegisterProperty<DiscoveredOnvifCamerasListViewModel, IReadOnlyList<string>>(
            x => x.ServerChannelsNames, default, default, true, true);
        public IReadOnlyList<string> ServerChannelsNames
        {
            get => GetValue<IReadOnlyList<string>>(ServerChannelsNamesProperty);
            private set => SetValue(ServerChannelsNamesProperty, value);
        }


        /// <summary>
        /// Latest poll result, never null: it is empty until the first successful tick, then OnTick
        /// sets it grouped and sorted.
        /// </summary>
        public static readonly PropertyData DiscoveredCamerasProperty = RegisterProperty<DiscoveredOnvifCamerasListViewModel, IReadOnlyList<DiscoveredOnvifCamera>>(
            x => x.DiscoveredCameras, default, default, true, true);
        public IReadOnlyList<DiscoveredOnvifCamera> DiscoveredCameras
        {
            get => GetValue<IReadOnlyList<DiscoveredOnvifCamera>>(DiscoveredCamerasProperty);
            private set => SetValue(DiscoveredCamerasProperty, value);
        }


        /// <summary>
        /// Number of polled cameras with a non-negative CamIndex; a camera can be counted here and
        /// in Conflicts at the same time.
        /// </summary>
        public static readonly PropertyData AlreadyConnectedCamsProperty = RegisterProperty<DiscoveredOnvifCamerasListViewModel, int>(
            x => x.AlreadyConnectedCams, default, default, true, true);
        public int AlreadyConnectedCams
        {
            get => GetValue<int>(AlreadyConnectedCamsProperty);
            private set => SetValue(AlreadyConnectedCamsProperty, value);
        }


        public static readonly PropertyData ConflictsProperty = RegisterProperty<DiscoveredOnvifCamerasListViewModel, int>(
            x => x.Conflicts, default, default, true, true);
        public int Conflicts
        {
            get => GetValue<int>(ConflictsProperty);
            private set => SetValue(ConflictsProperty, value);
        }


        /// <summary>
        /// True from the moment discovery or polling starts until the first tick that gets results;
        /// a failing tick leaves it set.
        /// </summary>
        public static readonly PropertyData ShowSearchProgressProperty = RegisterProperty<DiscoveredOnvifCamerasListViewModel, bool>(
            x => x.ShowSearchProgress, default, default, true, true);
        public bool ShowSearchProgress
        {
            get => GetValue<bool>(ShowSearchProgressProperty);
            private set => SetValue(ShowSearchProgressProperty, value);
        }


        /// <summary>
        /// Set when CheckAdaptersSubnet returns false, that is, when the cameras with a negative
        /// CamIndex share one address whose first three bytes differ from the server's first camera
        /// adapter.
        /// </summary>
        public static readonly PropertyData ShowDifferentSubnetsWarningProperty = RegisterProperty<DiscoveredOnvifCamerasListViewModel, bool>(
            x => x.ShowDifferentSubnetsWarning, default, default, true, true);
        public bool ShowDifferentSubnetsWarning
        {
            get => GetValue<bool>(ShowDifferentSubnetsWarningProperty);
            private set => SetValue(ShowDifferentSubnetsWarningProperty, value);
        }


        /// <summary>
        /// Candidate addresses in the cameras' subnet that go with the warning; this is an empty
        /// array whenever no warning is shown.
        /// </summary>
        public static readonly PropertyData FreeAddressesProperty = RegisterProperty<DiscoveredOnvifCamerasListViewModel, IReadOnlyList<IPAddress>>(
            x => x.FreeAddresses, default, default, true, true);
        public IReadOnlyList<IPAddress> FreeAddresses
        {
            get => GetValue<IReadOnlyList<IPAddress>>(FreeAddressesProperty);
            private set => SetValue(FreeAddressesProperty, value);
        }


        public static readonly PropertyData IsDragSourceProperty = RegisterProperty<DiscoveredOnvifCamerasListViewModel, bool>(
            x => x.IsDragSource, default, default, true, true);
        public bool IsDragSource
        {
            get => GetValue<bool>(IsDragSourceProperty);
            set => SetValue(IsDragSourceProperty, value);
        }


        private readonly IViewModelFactory _viewModelFactory;
        private readonly IDialogService _dialogService;
        private readonly string _dialogHostId;
        /// <summary>
        /// Cancelled in CloseAsync; each poll, the IP dialog and the IP change request are linked
        /// to it, so they stop when the view model closes.
        /// </summary>
        private readonly CancellationTokenSource _lifetime;
        private readonly IVideoServer _server;
        private readonly IOnvifCamerasDiscoveryService _discoveryService;
        private readonly ISnackbarMessageQueue _messageQueue;
        private readonly IDispatcherService _dispatcherService;
        /// <summary>
        /// Polling timer, replaced by each start call and disposed by StopPolling and CloseAsync.
        /// </summary>
        private Timer? _timer;
        /// <summary>
        /// Catel wrapper that relays collection changes and per-item property changes of the
        /// server's channels; its handlers are removed in CloseAsync.
        /// </summary>
        private readonly ChangeNotificationWrapper _serverChannelsNotifications;


        public DiscoveredOnvifCamerasListViewModel(ConstructorArgs args, IDispatcherService dispatcherService,
            IViewModelFactory viewModelFactory, IDialogService dialogService)
        {
            // All dependencies are required, so a null one fails here rather than on first use.
            if (args == null)
                throw new ArgumentNullException(nameof(args));
            _server = args.Server ?? throw new ArgumentNullException(nameof(args.Server));
            _discoveryService = args.DiscoveryService ?? throw new ArgumentNullException(nameof(args.DiscoveryService));
            _messageQueue = args.MessageQueue ?? throw new ArgumentNullException(nameof(args.MessageQueue));
            _dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
            _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            _dialogHostId = args.DialogHostId ?? throw new ArgumentNullException(nameof(args.DialogHostId));
            _lifetime = new CancellationTokenSource();
            // Initial snapshot; later changes arrive through the wrapper handlers attached below.
            ServerChannelsNames = _server.VideoChannels.Select(cam => cam.Name).ToArray();

            _serverChannelsNotifications = new ChangeNotificationWrapper(_server.VideoChannels);
            _serverChannelsNotifications.CollectionChanged += ServerChannelsNotificationsOnCollectionChanged;
            _serverChannelsNotifications.CollectionItemPropertyChanged +=
                ServerChannelsNotificationsOnCollectionItemPropertyChanged;

            DiscoveredCameras = Array.Empty<DiscoveredOnvifCamera>();

            ChangeCameraIpCommand = new Command<DiscoveredOnvifCamera>(ShowChangeCameraIpDialog);
        }

        /// <summary>
        /// Order matters: handlers are detached first so no name refresh runs during teardown, the
        /// timer is disposed so no new tick starts, and cancelling the token aborts a poll or IP
        /// change that is still awaited. The discovery service passed in through ConstructorArgs is
        /// disposed here as well.
        /// </summary>
        protected override Task CloseAsync()
        {
            _serverChannelsNotifications.CollectionChanged -= ServerChannelsNotificationsOnCollectionChanged;
            _serverChannelsNotifications.CollectionItemPropertyChanged -=
                ServerChannelsNotificationsOnCollectionItemPropertyChanged;
            _serverChannelsNotifications.UnsubscribeFromAllEvents();
            _timer?.Dispose();
            _lifetime.Cancel();
            _lifetime.Dispose();
            _discoveryService?.Dispose();
            return base.CloseAsync();
        }

        public Command<DiscoveredOnvifCamera> ChangeCameraIpCommand { get; }

        /// <summary>
        /// Проверка, есть ли среди найденных камер устройства не из указанной подсети
        /// </summary>
        /// <param name="cameras">Список найденных камер</param>
        /// <param name="freeAddresses">Список свободных IP-адресов</param>
        private bool CheckAdaptersSubnet(IReadOnlyList<DiscoveredOnvifCamera> cameras, out IReadOnlyList<IPAddress>? freeAddresses)
        {
            // Returns true when no warning is needed. Only cameras with a negative CamIndex are
            // checked, and addresses that fail to parse are dropped.
            freeAddresses = null;
            var notFormattedCameras = cameras.Where(cam => cam.CamIndex < 0);
            var ips = notFormattedCameras
                .Select(cam =>
                {
                    if (!IPAddress.TryParse(cam.Address, out var ip))
                        return null;
                    return ip;
                })
                .Where(address => address is not null)
                .ToArray();
            // No parseable address among them, so there is nothing to compare.
            if (ips.Length < 1)
                return true;

            var first = ips[0];
            // The check goes on only when every parsed address equals the first; any difference
            // ends it with no warning.
            if (ips.Any(ip => !ip.Equals(first)))
                return true;

            // An unparseable server adapter address also suppresses the warning.
            if (!IPAddress.TryParse(_server.CreateNetworkSettings().CameraFirstAdapter.Ip, out var serverAddress))
                return true;
            if (first.GetAddressBytes().Take(3).SequenceEqual(serverAddress.GetAddressBytes().Take(3)))
                return true;

            var freeAddressesList = new List<IPAddress>();
            var ipBytes = ips[0].GetAddressBytes().ToArray();
            for (byte i = 0; i < 255; i++)
            {
                ipBytes[^1] = i;
                var address = new IPAddress(ipBytes);
                if (!ips.Contains(address))
                    freeAddressesList.Add(address);
            }
            freeAddresses = freeAddressesList;

            return false;
        }

        /// <summary>
        /// Only shows the progress indicator; OnTick hides it after the first successful poll.
        /// </summary>
        public void OnDiscoveryStarted()
        {
            ShowSearchProgress = true;
        }

        /// <summary>
        /// Запустить поиск ONVIF-устройств и запустить опрос обнаруженных камер
        /// </summary>
        public void DiscoveryAndStartPolling()
        {
            // A failed discovery start is only reported, and polling begins regardless.
            try
            {
                _discoveryService.Discovery();
            }
            catch (Exception ex)
            {
                _messageQueue.Enqueue($"{Localization.OnvifCamerasDiscoveryError}: {ex.Message}");
            }
            OnDiscoveryStarted();
            // The first poll comes 3 seconds after discovery starts, then one follows every 3
            // seconds.
            _timer = new Timer(OnTick, null, TimeSpan.FromSeconds(3), TimeSpan.FromSeconds(3));
        }

        /// <summary>
        /// Запустить опрос обнаруженных ONVIF-камер
        /// </summary>
        public void StartPolling()
        {
            OnDiscoveryStarted();
            // Unlike DiscoveryAndStartPolling, the first poll runs at once.
            _timer = new Timer(OnTick, null, TimeSpan.Zero, TimeSpan.FromSeconds(3));
        }

        /// <summary>
        /// Остановить опрос ONVIF-камер
        /// </summary>
        public void StopPolling()
        {
            // Disposing the timer stops further ticks; a poll already running still finishes and
            // updates the properties.
            _timer?.Dispose();
        }

        private void ServerChannelsNotificationsOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            ServerChannelsNames = _server.VideoChannels.Select(cam => cam.Name).ToArray();
        }

        private void ServerChannelsNotificationsOnCollectionItemPropertyChanged(object? sender, PropertyChangedEventArgs args)
        {
            // Changes to other channel properties are ignored, since only names are mirrored.
            if (args.PropertyName == nameof(IVideoChannel.Name))
                ServerChannelsNames = _server.VideoChannels.Select(cam => cam.Name).ToArray();
        }

        /// <summary>
        /// Timer callback on a thread-pool thread; because it is async void, it reports each
        /// failure to the message queue itself instead of throwing.
        /// </summary>
        private async void OnTick(object? state)
        {
            IReadOnlyList<DiscoveredOnvifCamera> cameras;
            try
            {
                // The request is cancelled after 10 seconds or when the view model closes,
                // whichever comes first.
                using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                using var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeout.Token);
                cameras = await _discoveryService.GetDiscoveredOnvifCamerasAsync(combined.Token)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Both a timeout and a close end here and are reported as a server timeout; the
                // properties keep their previous values.
                _messageQueue.Enqueue($"{Localization.GetDiscoveredCamerasError}: {Localization.ServerTimeoutError}");
                return;
            }
            catch (TimeoutException)
            {
                _messageQueue.Enqueue($"{Localization.GetDiscoveredCamerasError}: {Localization.ServerTimeoutError}");
                return;
            }
            catch (Exception ex)
            {
                _messageQueue.Enqueue($"{Localization.GetDiscoveredCamerasError}: {ex.Message}");
                return;
            }

            // Property updates are sent to the UI thread because the tick runs off it.
            _dispatcherService.BeginInvokeIfRequired(() =>
            {
                DiscoveredCameras = cameras
                    .GroupBy(GetGroupSelector)
                    .OrderBy(group => group.Key)
                    .SelectMany(group => group.OrderBy(cam =>
                    {
                        if (!IPAddress.TryParse(cam.Address, out var ip))
                            ip = IPAddress.Any;
                        return ip.GetAddressBytes();
                    }, new IPAddressBytesComparer()))
                    .ToArray();
                AlreadyConnectedCams = cameras.Count(item => item.CamIndex >= 0);
                Conflicts = cameras.Count(cam => cam.HwConflict);
                if (ShowSearchProgress)
                    ShowSearchProgress = false;
                // The warning and FreeAddresses are computed from the unsorted result list.
                ShowDifferentSubnetsWarning = !CheckAdaptersSubnet(cameras, out var freeAddresses);
                FreeAddresses = freeAddresses ?? Array.Empty<IPAddress>();
            });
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

        bool IDragSource.TryCatchOccurredException(Exception exception)
        {
            return true;
        }

        void IDragSource.StartDrag(IDragInfo dragInfo)
        {
            // The dragged data is the DiscoveredOnvifCamera itself, offered for both copy and move
            // so the drop target can choose.
            dragInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
            dragInfo.Data = dragInfo.SourceItem;
        }

        bool IDragSource.CanStartDrag(IDragInfo dragInfo)
        {
            // Only cameras with no hardware conflict and a negative CamIndex can be dragged; any
            // other item is refused.
            return dragInfo.SourceItem is DiscoveredOnvifCamera { HwConflict: false, CamIndex: < 0 };
        }

        /// <summary>
        /// Carries the per-instance dependencies; values are stored as given and checked for null
        /// in the view model's constructor.
        /// </summary>
        public class ConstructorArgs
        {
            public IVideoServer Server { get; }
            public IOnvifCamerasDiscoveryService DiscoveryService { get; }
            public ISnackbarMessageQueue MessageQueue { get; }
            public string DialogHostId { get; }

            public ConstructorArgs(IVideoServer server, IOnvifCamerasDiscoveryService discoveryService,
                ISnackbarMessageQueue messageQueue, string dialogHostId)
            {
                Server = server;
                DiscoveryService = discoveryService;
                MessageQueue = messageQueue;
                DialogHostId = dialogHostId;
            }
        }

        internal sealed class IPAddressBytesComparer : IComparer<byte[]>
        {
            public int Compare(byte[]? x, byte[]? y)
            {
                var result = x!.Length.CompareTo(y!.Length);
                if (result != 0)
                    return result;
                for (var i = 0; i < x.Length; i++)
                {
                    result = x[i].CompareTo(y[i]);
                    if (result != 0)
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// Sort key for OnTick. A conflict or a non-zero ErrorCode is checked before CamIndex, so a
        /// connected camera with an error falls into group 1.
        /// </summary>
        private static int GetGroupSelector(DiscoveredOnvifCamera value)
        {
            if (value.HwConflict || value.ErrorCode != 0)
                return 1;
            if (value.CamIndex >= 0)
                return 2;
            return 3;
        }


        /// <summary>
        /// Async void command handler; exceptions from the dialog are not caught here, and errors
        /// from changing the IP are reported in the message queue.
        /// </summary>
        private async void ShowChangeCameraIpDialog(DiscoveredOnvifCamera? camera)
        {
            if (camera == null)
                return;
            // The camera's current address must parse, because it identifies the camera in the
            // change request.
            if (!IPAddress.TryParse(camera.Address, out var ip))
            {
                _messageQueue.Enqueue($"'{camera.Address}' {Localization.IPAddressParseErrorMessage}");
                return;
            }

            // The dialog is pre-filled with the discovery login and password, the mask of the
            // server's first camera adapter and the camera's current address; both settings
            // objects are disposed once read.
            var viewModel = _viewModelFactory.CreateViewModel<ChangeCameraIpDialogViewModel>();
            using (var settings = _server.GetCamerasDiscoverySettings())
            {
                viewModel.Login = settings.Login;
                viewModel.Password = settings.Password;
            }
            using (var networkSettings = _server.CreateNetworkSettings())
            {
                viewModel.Mask = networkSettings.CameraFirstAdapter.Mask;
            }
            viewModel.IP = camera.Address;
            var result = await _dialogService.ShowDialogAsync(viewModel,
                _dialogHostId, _lifetime.Token);
            // Only a boxed true result goes on; a cancel, a close or any other value leaves the
            // camera unchanged.
            if (!(result is bool) || !(bool) result)
                return;
            if (!IPAddress.TryParse(viewModel.IP, out var cameraNewIp))
            {
                _messageQueue.Enqueue($"'{viewModel.IP}' {Localization.IPAddressParseErrorMessage}");
                return;
            }
            if (!IPAddress.TryParse(viewModel.Mask, out var mask))
            {
                _messageQueue.Enqueue($"'{viewModel.Mask}' {Localization.IPMaskParseErrorMessage}");
                return;
            }
            var maskBitsCount = new BitArray(mask.GetAddressBytes())
                .Cast<bool>()
                .Count(bit => bit);
            try
            {
                // The change service uses the same discovery service and the credentials as edited
                // in the dialog.
                using var changeIpService = _server.CreateChangeCameraIpService(_discoveryService, new NetworkCredential(viewModel.Login, viewModel.Password));
                using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                using var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeout.Token);
                // The old address and port identify the camera; a failure or the 10-second timeout
                // is reported in the message queue.
                await changeIpService.ChangeIpAsync(ip, (ushort)camera.Port, cameraNewIp, maskBitsCount, combined.Token);
            }
            catch (OperationCanceledException)
            {
                // Both the 10-second timeout and a view-model close arrive here and are reported
                // as a server timeout.
                _messageQueue.Enqueue(Localization.ServerTimeoutError);
            }
            catch (Exception ex)
            {
                _messageQueue.Enqueue(ex.Message);
            }
        }
    }
}
