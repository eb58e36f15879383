/*
 * Runs searches over video server logs, building its settings, the results list and the video
 * preview through the view model factory, and reading events from a log stream. Before each search
 * it records which servers are connected, checked and have log access. If any of those servers
 * loses its connection or archive access mid-search, receiving is cancelled and a disconnect is
 * reported; removing a checked, disconnected server from the list also cancels the search.
 * Arriving events are marked as playable and added, and playback switches the video to the event's
 * source and applies any timestamp shift.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels
{
    public class LogSearchViewModel : SearchViewModel<LogMessageData>
    {
        public LogSearchViewModel(IEventsSearchInputDataProvider inputDataProvider,
            IViewModelFactory viewModelFactory, IArchiveEventsStreamFactory archiveEventsStreamFactory)
            : base(inputDataProvider, new LogEventsCollection(), viewModelFactory)
        {
            ArchiveEventsStreamFactory = archiveEventsStreamFactory ?? throw new ArgumentNullException(nameof(archiveEventsStreamFactory));
        }

        [ViewModelToModel(nameof(InputDataProvider), nameof(Servers))]
        public ServerEventsSourcesCollection Servers
        {
            get => GetValue<ServerEventsSourcesCollection>(ServersProperty);
        }

        public static readonly PropertyData ServersProperty = RegisterProperty<LogSearchViewModel, ServerEventsSourcesCollection>(
            x => x.Servers);

        private IArchiveEventsStreamFactory ArchiveEventsStreamFactory { get; }

        /// <summary>
        /// Snapshot taken by SaveActiveServersList before each search; ConnectionChanged compares
        /// incoming servers against it, not the live list.
        /// </summary>
        private List<Marker> _activeSearchServers = new List<Marker>();

        #region Overrides of SearchViewModel

        protected override SearchSettingsViewModel CreateSettingsViewModel()
        {
            return ViewModelFactory.CreateViewModel<LogSearchSettingsViewModel>(InputDataProvider);
        }

        /// <summary>
        /// Subscriptions made here are removed in CloseAsync; Servers must already be bound from
        /// the provider at this point, since it is cast without a null check.
        /// </summary>
        protected override Task InitializeAsync()
        {
            ((INotifyCollectionChanged)Servers).CollectionChanged += OnCollectionChanged;
            InputDataProvider.ServerConnectingChanged += InputDataProvider_ServerConnectingChanged;
            InputDataProvider.ServerArchiveAccessChanged +=InputDataProvider_ServerArchiveAccessChanged;

            return base.InitializeAsync();
        }

        protected override IEventsListViewModel<LogMessageData> CreateEventsListViewModel(EventsCollection<LogMessageData>  events)
        {
            var eventsListVm = ViewModelFactory.CreateViewModel<LogEventsListViewModel>(events);
            eventsListVm.PlayArchiveCommand = PlayEventArchiveCommand;
            // The list's limit is raised to int.MaxValue so results of a log search are kept in
            // full.
            eventsListVm.Events.MaxCount = int.MaxValue;
            return eventsListVm;
        }

        /// <summary>
        /// Only removals matter: a removed server that was checked but is no longer connected
        /// cancels the search.
        /// </summary>
        private void OnCollectionChanged(object o, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (ServerForSearching disconnected in e.OldItems)
                {
                    if(disconnected.IsChecked && !disconnected.IsConnected)
                        CancelSearch();
                }
            }
        }
        private void InputDataProvider_ServerArchiveAccessChanged(object o, IServer server)
        {
            ConnectionChanged(server);
        }

        /// <summary>
        /// Validation is refreshed on every connection or access change; cancellation happens only
        /// during a search and only for a server in the snapshot.
        /// </summary>
        private void ConnectionChanged(IServer server)
        {
            Validate(true);
            if (!IsSearchingAtMoment)
                return;

            if (_activeSearchServers.Any(m => m == server.Marker))
            {
                // The cancel task is not awaited; Watch is given a message to use if it fails, and
                // the disconnect report follows at once.
                var task = CancelReceivingAsync();
                task.Watch("Cancel failed!");

                Reporter.ReportServerDisconnected();
            }
        }

        private void InputDataProvider_ServerConnectingChanged(object o, IServer server)
        {
            ConnectionChanged(server);
        }

        #endregion

        #region Overrides of SearchViewModel

        /// <summary>
        /// Creates a new video view model on each activation, sets it to use log markers and the
        /// shared expand command, and returns its initialization as the activation task.
        /// </summary>
        public override Task ActivateAsync()
        {
            EventSearchVideoViewModel = ViewModelFactory.CreateViewModel<EventSearchVideoViewModel>(InputDataProvider);
            EventSearchVideoEx.UseLogMarker(EventSearchVideoViewModel);
            EventSearchVideoViewModel.ExpandCellCommand = ExpandVideoCellCommand;
            return EventSearchVideoViewModel.InitializeViewModelAsync();
        }

        /// <summary>
        /// Log search offers no per-channel connect or disconnect commands, so both return null.
        /// </summary>
        public override Command<IServerChannel> GetChannelConnectCommand() => null;

        public override Command<IServerChannel> GetChannelDisconnectCommand() => null;

        protected override IArchiveEventsStream<LogMessageData> CreateStream()
        {
            return ArchiveEventsStreamFactory.CreateVideoServerLogStream();
        }

        #endregion

        #region overrides

        protected override void BeforeSearch()
        {
            base.BeforeSearch();
            SaveActiveServersList();
        }
        
        /// <summary>
        /// Only servers that are connected, checked and have log access are recorded.
        /// </summary>
        private void SaveActiveServersList()
        {
            _activeSearchServers = InputDataProvider
                .Servers
                .Where(x => x.IsConnected && x.IsChecked && x.HasLogAccess)
                .Select(x => x.Marker)
                .ToList();
        }

        /// <summary>
        /// A null event does nothing; an event not marked CanInteract throws. The video switches to
        /// the event's source unless the marker is a server marker, then the base class plays the
        /// archive.
        /// </summary>
        protected override Task PlayEventArchiveAsync(LogMessageData @event)
        {
            if(@event == null)
                return Task.CompletedTask;
            if(!@event.CanInteract)
                throw new InvalidOperationException();

            var server = @event.Source;
            if (server != null && !server.IsServerMarker())
            {
                EventSearchVideoViewModel.SwitchTo(server);
            }

            return base.PlayEventArchiveAsync(@event);
        }

        protected override void OnEventArrived(LogMessageData @event)
        {
            if (@event == null) return;

            //Даже если у сервера нет доступа, мы все равно хотим позволить занартом событие, так как архив по-любому проверит права
            @event.CanInteract = true;

            AddEvent(@event);
        }

        /// <summary>
        /// Example: Timestamp 10:00:00 with shift +5 s plays at 10:00:05; with −2 s at 09:59:58;
        /// without a shift at 10:00:00.
        /// </summary>
        protected override DateTime GetEventPlayTimestamp(LogMessageData @event)
        {
            if(@event.TimestampShift != null)
            {
                var ts = @event.TimestampShift.Value;
                return @event.Timestamp.Add(ts);
            }
            return @event.Timestamp;
        }
        
        protected override Task CloseAsync()
        {
            ((INotifyCollectionChanged)Servers).CollectionChanged -= OnCollectionChanged;
            InputDataProvider.ServerConnectingChanged -= InputDataProvider_ServerConnectingChanged;
            InputDataProvider.ServerArchiveAccessChanged -=InputDataProvider_ServerArchiveAccessChanged;

            return base.CloseAsync();
        }

        #endregion
    }
}
