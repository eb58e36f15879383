/*
 * Backs the server setup screen. It shows a view of known servers grouped by scheme, offers one
 * add command per server factory and a remove command, and starts or stops network discovery.
 * Adding shows a dialog, then connects through the server provider under a 16-second timeout and
 * saves the marker as active. Toggling an item's IsEnabled connects or disconnects it and marks it
 * active or inactive in storage. Discovery results come through a callback, are queued onto the UI
 * dispatcher and merged into the collection. The _isAction flag keeps an add and a discovery from
 * running together, and IsSearching decides which commands are enabled.
 */
namespace TelreRex.Client.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Linq;
    using System.Windows.Data;
    using System.Windows.Threading;
    using Catel.Data;
    using Catel.MVVM;
    using Catel.Services;
    using Catel.Windows.Threading;
    using static Localization.Global;
    using Models;
    using UICommon;
    using SDK;

    public sealed class ServersSetupViewModel : ViewModelBase
    {
        public static readonly PropertyData ServerProviderProperty = RegisterProperty<ServersSetupViewModel, IServerProvider?>(x => x.ServerProvider);
        /// <summary>
        /// Registered through Catel, so changes reach OnPropertyChanged, which uses this one to
        /// refresh all command states.
        /// </summary>
        public static readonly PropertyData IsSearchingProperty = RegisterProperty<ServersSetupViewModel, bool>(x => x.IsSearching);
        /// <summary>
        /// Captured when the view model is constructed, and discovery callbacks are marshalled onto
        /// this dispatcher.
        /// </summary>
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        private readonly ChangeNotificationWrapper _changeNotificationWrapper;
        /// <summary>
        /// Replaced at each discovery start, and StopDiscovery and CloseAsync cancel the most
        /// recent one.
        /// </summary>
        private CancellationTokenSource? _discoveryCancellation;
        /// <summary>
        /// Shared by AddServer and StartDiscovery. Either one returns at once when the flag is
        /// already set.
        /// </summary>
        private bool _isAction;
        private IServersStatesService ServersListStorage { get; }
        private IDialogService DialogService { get; }
        private IDispatcherService DispatcherService { get; }
        private TelreRex.Client.SDK.IServerReporter ServerReporter { get; }
        private TelreRex.Client.SDK.IServerDiscoveryProvider ServerDiscoveryProvider { get; }
        [Model(SupportIEditableObject = false)]
        private IServerProvider? ServerProvider
        {
            get => GetValue<IServerProvider?>(ServerProviderProperty);
            set => SetValue(ServerProviderProperty, value);
        }

        public bool IsSearching
        {
            get => GetValue<bool>(IsSearchingProperty);
            private set => SetValue(IsSearchingProperty, value);
        }

        public ChangeAlternativeUserViewModel ChangeAlternativeUserViewModel { get; }
        public ListCollectionView ServersView { get; }
        /// <summary>
        /// Built from the saved server states and the provider's live servers, and observed by
        /// ServersView and by the change-notification wrapper.
        /// </summary>
        private ServerInfoCollection Servers { get; }
        public IReadOnlyList<Command> AddServerCommands { get; }
        public Command<ServerInfo?> RemoveServerCommand { get; }
        public Command AutoSearchCommand { get; }
        public Command StopSearchCommand { get; }

        public ServersSetupViewModel(IServerProvider serverProvider, IServerFactoryProvider serverFactoryProvider, IServerDiscoveryProvider serverDiscoveryProvider, IServersStatesService serversStatesService, ServersFatalErrorsWatcher serversFatalErrorsWatcher,
            IDialogService dialogService, IDispatcherService dispatcherService, IAlternativeUsersService alternativeUsersService, IServerReporter serverReporter)
        {
            if (serversFatalErrorsWatcher == null)
                throw new ArgumentNullException(nameof(serversFatalErrorsWatcher));

            ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
            DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            DispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
            ServerReporter = serverReporter ?? throw new ArgumentNullException(nameof(serverReporter));
            ServerDiscoveryProvider = serverDiscoveryProvider ?? throw new ArgumentNullException(nameof(serverDiscoveryProvider));
            ServersListStorage = serversStatesService ?? throw new ArgumentNullException(nameof(serversStatesService));
            ChangeAlternativeUserViewModel = new ChangeAlternativeUserViewModel(alternativeUsersService);
            AutoSearchCommand = new Command(StartDiscovery, CanStartDiscovery);
            StopSearchCommand = new Command(StopDiscovery, CanStopDiscovery);
            AddServerCommands = GetAllAddServerCommands(serverFactoryProvider);
            // Removal is handed to TaskWatcher as a task with a failure message and is not awaited
            // here. The parameter is assumed non-null.
            RemoveServerCommand = new Command<ServerInfo?>(s => TaskWatcher.Watch(RemoveServerAsync(s!), "Remove server async failed!"));
            Servers = new ServerInfoCollection(ServersListStorage.ServersStates, serverProvider.Servers, serversFatalErrorsWatcher, DispatcherService);
            // The default view is cast to ListCollectionView so grouping can be added. Group keys
            // are Scheme values, shown through ServerSchemeNameConverter.
            ServersView = (ListCollectionView?)CollectionViewSource.GetDefaultView(Servers)!;
            ServersView.GroupDescriptions.Add(new PropertyGroupDescription("Scheme", new ServerSchemeNameConverter(serverFactoryProvider)));
            // Forwards item PropertyChanged events from Servers to ServerInfo_PropertyChanged
            // until CloseAsync unsubscribes.
            _changeNotificationWrapper = new ChangeNotificationWrapper(Servers);
            _changeNotificationWrapper.CollectionItemPropertyChanged += ServerInfo_PropertyChanged;
        }

        private IReadOnlyList<Command> GetAllAddServerCommands(IServerFactoryProvider serverFactoryProvider)
        {
            // One command per factory, in the provider's order. The list is built only in the
            // constructor.
            return serverFactoryProvider.Factories.Select(CreateAddServerCommand).ToList();
        }

        private Command CreateAddServerCommand(ServerFactoryDescription f)
        {
            // The factory description is passed as the Command's tag.
            return new Command(()=>AddServer(f), CanAddServer, f.Description);
        }

        /// <summary>
        /// async void method whose empty catch swallows dialog, connection and timeout exceptions
        /// alike, while finally always clears _isAction.
        /// </summary>
        private async void AddServer(ServerFactoryDescription serverFactoryDescription)
        {
            if (_isAction)
                return;
            try
            {
                _isAction = true;
                var marker = await ShowAddServerDialogAsync(serverFactoryDescription, Servers);
                if (marker != null)
                {
                    // The 16-second limit covers only TryAddServerAsync and not the dialog before
                    // it.
                    using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(16));
                    await ServerProvider!.TryAddServerAsync(marker, ServerReporter, cts.Token);
                    // Reached only when TryAddServerAsync completes without throwing.
                    ServersListStorage.Add(new ServerSavedState(marker, true));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _isAction = false;
            }
        }

        private Task<Marker?> ShowAddServerDialogAsync(ServerFactoryDescription serverFactoryDescription, ServerInfoCollection servers)
        {
            return DialogService.ShowAddServerDialogAsync(this, Language.AddServerDialogTitle, serverFactoryDescription, servers);
        }

        /// <summary>
        /// Adding is blocked during discovery, and InvalidateCommands re-queries this whenever
        /// IsSearching changes.
        /// </summary>
        private bool CanAddServer()
        {
            return !IsSearching;
        }

        private async Task RemoveServerAsync(ServerInfo server)
        {
            if (await ShowRemoveServerDialogAsync(server))
            {
                // The provider is told to remove the marker in both branches, but Servers is
                // edited directly only when the storage had no such marker.
                if (!ServersListStorage.Remove(server.Marker))
                {
                    Servers.Remove(server); // ошибка сервера, который не удалось запустить, его нет в хранилище состояния
                }
                ServerProvider!.RemoveServer(server.Marker);
            }
        }

        private Task<bool> ShowRemoveServerDialogAsync(ServerInfo server)
        {
            return DialogService.ShowConfirmDialogAsync(this, Language.DeleteServerDilaogTitleText,
                $"{Language.DeleteServerDialogBodyText}: {server}?");
        }

        /// <summary>
        /// Item event forwarding stops first so no later item change reaches
        /// ServerInfo_PropertyChanged. After that, any discovery is cancelled, the collection is
        /// disposed, and storage is saved before it is disposed.
        /// </summary>
        protected override Task CloseAsync()
        {
            _changeNotificationWrapper.CollectionItemPropertyChanged -= ServerInfo_PropertyChanged;
            _changeNotificationWrapper.UnsubscribeFromAllEvents();
            _discoveryCancellation?.Cancel();
            Servers.Dispose(); 
            ServersListStorage.Save();
            ServersListStorage.Dispose();
            return base.CloseAsync();
        }

        private void ServerInfo_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            var serverInfo = (ServerInfo)sender!;
            // Only IsEnabled matters here. True connects in the background and activates the
            // marker, while false disconnects, inactivates the marker and clears the errors.
            if (e.PropertyName == nameof(ServerInfo.IsEnabled))
            {
                var marker = serverInfo.Marker;
                if (serverInfo.IsEnabled)
                {
                    // Runs on a thread-pool task that is not awaited, so Activate runs before the
                    // connection attempt finishes and these item writes happen off the UI thread.
                    Task.Run(async () =>
                    {
                        var server = await ServerProvider!.TryAddServerAsync(marker, ServerReporter, CancellationToken.None);
                        if (server == null) // ошибка при попытке работ с неправильным сервером, или с неправильным пользователем
                        {
                            serverInfo.ServerState = ServerState.Offline;
                            // The reporter's LastError becomes the item's only error.
                            serverInfo.Errors = new List<IErrorDescriptor> { ServerReporter.LastError! };
                        }
                    });
                    ServersListStorage.Activate(marker);
                }
                else
                {
                    ServerProvider!.RemoveServer(marker);
                    ServersListStorage.Inactivate(marker);
                    // A disabled item shows no errors.
                    serverInfo.Errors = Array.Empty<IErrorDescriptor>();
                }
            }
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(IsSearching))
            {
                InvalidateCommands();
            }
        }

        private void InvalidateCommands()
        {
            foreach (var command in AddServerCommands)
            {
                command.RaiseCanExecuteChanged();
            }
            AutoSearchCommand.RaiseCanExecuteChanged();
            StopSearchCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// async void with a catch-all, so cancellation from StopDiscovery or CloseAsync ends here
        /// silently. Because of ConfigureAwait(false), finally may reset IsSearching on a pool
        /// thread.
        /// </summary>
        private async void StartDiscovery()
        {
            if (_isAction)
                return;
            try
            {
                _isAction = true;
                IsSearching = true;
                _discoveryCancellation = new CancellationTokenSource();
                await FindServers(_discoveryCancellation.Token).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }
            finally
            {
                _isAction = false;
                IsSearching = false;
            }
        }

        private bool CanStartDiscovery()
        {
            return !IsSearching;
        }

        private void StopDiscovery()
        {
            // The command is enabled only while IsSearching, so a token source exists. Both flags
            // are cleared at once instead of waiting for StartDiscovery's finally.
            _discoveryCancellation!.Cancel();
            IsSearching = false;
            _isAction = false;
        }

        private bool CanStopDiscovery()
        {
            return IsSearching;
        }

        private Task FindServers(CancellationToken cancellationToken)
        {
            // OnServerDiscovered is passed to the provider as the callback for found servers.
            return ServerDiscoveryProvider.FindServersAsync(OnServerDiscovered, cancellationToken);
        }

        private void OnServerDiscovered(object? sender, DiscoveredServer discoveredServer)
        {
            // BeginInvokeIfRequired queues the merge onto the dispatcher captured at construction
            // unless the call is already on it, so Servers is changed on that thread.
            _dispatcher.BeginInvokeIfRequired(()=>AddDiscoveredServer(discoveredServer));
        }

        private void AddDiscoveredServer(DiscoveredServer discoveredServer)
        {
            foreach (var serverInfo in Servers)
            {
                // During a search, a known item with the same Marker and no Uuid takes the
                // discovered Uuid, and nothing is added. Example: a saved item with marker M and
                // an empty Uuid, discovered as M with Uuid U, just gets Uuid U. The call is
                // queued, so IsSearching may already be false when it runs, and then this step is
                // skipped.
                if (IsSearching && serverInfo.Marker == discoveredServer.Marker && string.IsNullOrEmpty(serverInfo.Uuid))
                {
                    serverInfo.Uuid = discoveredServer.Uuid;
                    return;
                }
            }

            // Otherwise an item reported equal by IsExactMatch stops the add, and anything else
            // becomes a new item with the discovered marker, name and Uuid.
            var sameServer = Servers.Any(s => s.IsExactMatch(discoveredServer));
            if (sameServer)
                return;
            Servers.Add(new ServerInfo(discoveredServer.Marker) { Name = discoveredServer.Name, Uuid = discoveredServer.Uuid});
        }

        /// <summary>
        /// Turns a Scheme group key into the description of the first factory whose ServerType or
        /// UniqueServerType equals it. Non-string values and unknown schemes give null.
        /// </summary>
        private class ServerSchemeNameConverter : IValueConverter
        {
            private IServerFactoryProvider ServerFactoryProvider { get; }

            public ServerSchemeNameConverter(IServerFactoryProvider serverFactoryProvider)
            {
                ServerFactoryProvider = serverFactoryProvider ?? throw new ArgumentNullException(nameof(serverFactoryProvider));
            }

            public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
            {
                if (value is not string scheme)
                    return null;

                var serverFactoryItem = ServerFactoryProvider.Factories.FirstOrDefault(f => f.ServerType == scheme || f.UniqueServerType == scheme);
                if (serverFactoryItem == null)
                    return null;

                return serverFactoryItem.Description;
            }

            public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
            {
                // Used one way only, since group headers are never converted back.
                throw new NotSupportedException();
            }
        }
    }
}
