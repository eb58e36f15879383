/*
 * Holds the inputs of an event search: selected servers and channels, time bounds, markers, panel
 * width and the blocked event and object types. It keeps these in step with the connected servers
 * and with saved settings. The constructor first restores the "EventSearch" settings section, then
 * merges the currently enabled servers. The state is written back before every settings save and
 * again on Dispose. Changes to the enabled server list arrive through a collection-changed handler
 * run on the dispatcher, which attaches or detaches live servers by marker. InitializeArchiveAsync
 * caches, per server, the span of archive days that have log entries, and GetDateRange turns that
 * cache into a selectable date range.
 */
using Catel.Collections;
using Catel.Data;
using Catel.Threading;
using TelreRex.Client.SDK;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using TelreRex.Client.SDK.Events;
using Catel.Services;
using TelreRex.Client.Models;
using TelreRex.Client.SDK.Reports;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// Properties raise change notifications through SetProperty; Dispose detaches every handler
    /// the constructor attached and saves the state once more.
    /// </summary>
    public class EventsSearchInputDataProvider : NotifyObject, IEventsSearchInputDataProvider, IDisposable
    {
        /// <summary>
        /// Backing list for Servers, matched by Marker. Entries stay when their server disconnects
        /// (SetServer(null)), so a reconnecting server reuses its entry and keeps its checked
        /// state.
        /// </summary>
        private readonly ObservableCollection<ServerForSearching> _servers = new ObservableCollection<ServerForSearching>();
        /// <summary>
        /// Backing list for Channels, also watched by ChannelsWatcher; the public add and remove
        /// methods change it through the dispatcher.
        /// </summary>
        private readonly ObservableCollection<ChannelForSearching> _channels = new ObservableCollection<ChannelForSearching>();
        /// <summary>
        /// Holds the blocked event types; only subclasses of AnalyticsEvent are saved from it.
        /// </summary>
        private readonly BlockEventFilter _filterEvents = new BlockEventFilter();
        /// <summary>
        /// Holds the blocked object types; only subclasses of ObjectClassType are saved from it.
        /// </summary>
        private readonly BlockEventFilter _filterObjects = new BlockEventFilter();
        private readonly ChangeNotificationWrapper _changeNotificationWrapper;
        /// <summary>
        /// Null until InitializeArchiveAsync completes; after that it holds only servers that
        /// reported at least one day.
        /// </summary>
        private IReadOnlyDictionary<Marker, CalendarDateRange>? _cachedArchiveDates;
        
        private double _deviceListWidth;
        private Marker _analyticsMarker;
        private Marker _logMarker;
        private DateTime _startTime;
        private DateTime _endTime;
        private bool _fromAnalyticsServer;
    	private CalendarRange? _calendarValidIntervals;
        
        private ISettingsStorage SettingsStorage { get; }

        private IConnectedServersProvider ConnectedServersProvider { get; }
        private IDispatcherService DispatcherService { get; }
        private IChannelPresentationWatcher ChannelsWatcher { get; }

        public AnalyticsEventsSourcesCollection Channels { get; }
        
        public ServerEventsSourcesCollection Servers { get; }

        public IElementFilter FilterEvents => _filterEvents;

        public IElementFilter FilterObjects => _filterObjects;

        public bool FromAnalyticsServer
        {
            get => _fromAnalyticsServer;
            set => this.SetProperty(ref _fromAnalyticsServer, value);
        }
        
        public double DeviceListWidth
        {
            get => _deviceListWidth;
            set => this.SetProperty(ref _deviceListWidth, value);
        }

        public DateTime StartTime
        {
            get => _startTime;
            set => this.SetProperty(ref _startTime, value);
        }

        public DateTime EndTime
        {
            get => _endTime;
            set => this.SetProperty(ref _endTime, value);
        }

        public CalendarRange? CalendarValidIntervals
        {
            get => _calendarValidIntervals;
            set => this.SetProperty(ref _calendarValidIntervals, value);
        }

        public Marker AnalyticsMarker
        {
            get => _analyticsMarker;
            set => this.SetProperty(ref _analyticsMarker, value);
        }

        public Marker LogMarker
        {
            get => _logMarker;
            set => this.SetProperty(ref _logMarker, value);
        }

        #region Events
        
        public event EventHandler<IServer>? ServerConnectingChanged;
        public event EventHandler<IServer>? ServerArchiveAccessChanged;
        public event EventHandler? AvailableDatesLoaded;
      
        #endregion // Events

        /// <summary>
        /// The order matters: InitializeFromSettings runs before InitializeServers, so saved,
        /// checked entries are already in _servers and NewServer only attaches live servers to them
        /// instead of adding duplicate unchecked entries.
        /// </summary>
        public EventsSearchInputDataProvider(IUserSettingsStorage settingsStorage, IConnectedServersProvider connectedServersProvider, IDispatcherService dispatcherService, IChannelPresentationWatcher channelsWatcher)
        {
            SettingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
            ConnectedServersProvider = connectedServersProvider ?? throw new ArgumentNullException(nameof(connectedServersProvider));
            DispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
            ChannelsWatcher = channelsWatcher ?? throw new ArgumentNullException(nameof(channelsWatcher));

            Channels = new AnalyticsEventsSourcesCollection(_channels);
            Servers = new ServerEventsSourcesCollection(_servers);
            
            ChannelsWatcher.Watch(_channels);
            
            ((INotifyCollectionChanged)ConnectedServersProvider.EnabledServers).CollectionChanged += EnabledServers_CollectionChanged;

            _changeNotificationWrapper = new ChangeNotificationWrapper(Servers);
            _changeNotificationWrapper.CollectionItemPropertyChanged += Server_PropertyChanged;
            
            // Start and end times are not part of the saved section, so each instance starts with
            // midnight today to now.
            StartTime = DateTime.Today;
            EndTime = DateTime.Now;

            InitializeFromSettings();
            InitializeServers();
            SettingsStorage.BeforeSave += Settings_BeforeSave;
        }

        private void Server_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only HasLogAccess changes are relayed. The entry is the sender and its IServer is
            // the argument, and entries with no attached server are skipped.
            if (e.PropertyName != nameof(ServerForSearching.HasLogAccess))
                return;

            if (sender is not ServerForSearching { Server: { } server })
                return;
            
            ServerArchiveAccessChanged?.Invoke(sender, server);
        }

        private void InitializeServers()
        {
            foreach (var server in ConnectedServersProvider.EnabledServers)
            {
                NewServer(server);
            }
        }

        /// <summary>
        /// A fresh entry is built, but if an entry with the same marker already exists it gets the
        /// server instead and the fresh one is dropped. For example, a checked entry restored from
        /// settings stays checked when its server later comes online.
        /// </summary>
        private void NewServer(IServer server)
        {
            ServerForSearching serverSearching = new ServerForSearching(server.Marker, server.Name);
            serverSearching.SetServer(server);

            ServerForSearching? restoredServer =
                _servers.FirstOrDefault(s => s.Marker == server.Marker);
            
            if (restoredServer != null)
            {
                restoredServer.SetServer(server);
                return;
            }

            _servers.Add(serverSearching);
        }

        private void EnabledServers_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // The work is queued on the dispatcher so that _servers, which backs the bound Servers
            // collection, changes there. Only Add and Remove are handled; Reset, Replace and Move
            // are ignored.
            DispatcherService.BeginInvokeIfRequired(() =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (var server in e.NewItems.OfType<IServer>())
                        {
                            NewServer(server);
                            ServerConnectingChanged?.Invoke(this, server);
                        }

                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (var server in e.OldItems.OfType<IServer>())
                        {
                            // Removal detaches the server but keeps the entry, so the selection
                            // survives a reconnect.
                            _servers.FirstOrDefault(s => s.Marker == server.Marker)?.SetServer(null);
                            ServerConnectingChanged?.Invoke(this, server);
                        }

                        break;
                }
            });
        }

        private void Settings_BeforeSave(object __, EventArgs a)
        {
            SaveSearchingSettings();
        }

        private void SaveSearchingSettings()
        {
            // Only checked servers are saved, copied into new objects carrying just Marker and
            // Name, so the live server and other runtime state are not serialized.
            var selectedServers = _servers
                .Where(x => x.IsChecked)
                .Select(x => new ServerForSearching(x.Marker, x.Name)) // Clear State
                .ToList();

            var section = new EventSearchSection
            {
                Channels = _channels.ToList(),
                Servers = selectedServers,
                AnalyticsMarker = AnalyticsMarker,
                LogMarker = LogMarker,
                DeviceListWidth = DeviceListWidth,
                FromAnalyticsServer = FromAnalyticsServer,
                AnalyticsEvents = _filterEvents.Elements()
                    .Where(x => x.IsSubclassOf(typeof(AnalyticsEvent)))
                    .Select(AnalyticsEventTypesConverter.ToEventName)
                    .ToList(),
                
                AnalyticsObjects = _filterObjects.Elements()
                    .Where(x => x.IsSubclassOf(typeof(ObjectClassType)))
                    .Select(ObjectTypesConverter.ToObjectName)
                    .ToList()
            };
            
            SettingsStorage.Serialize(section, "EventSearch");
        }

        private void InitializeFromSettings()
        {
            var section = SettingsStorage.Deserialize("EventSearch",
                () => new EventSearchSection());

            // Saved servers that are not enabled now are dropped here, so they also vanish from
            // the next save, which is built from _servers.
            foreach (var server in section.Servers)
            {
                AddServerOfEvents(server);
            }

            foreach (var channel in section.Channels)
            {
                _channels.Add(channel);
            }

            DeviceListWidth = section.DeviceListWidth;
            FromAnalyticsServer = section.FromAnalyticsServer;
            AnalyticsMarker = section.AnalyticsMarker;
            LogMarker = section.LogMarker;

            // A section without these lists gets empty lists instead of null.
            var eventTypes = section.AnalyticsEvents ?? new List<string>();
            var objectTypes = section.AnalyticsObjects ?? new List<string>();
            
            EventFilterAssist.Block(FilterEvents, AnalyticsEventTypesConverter.ToEventTypes(eventTypes));
            EventFilterAssist.Block(FilterObjects, ObjectTypesConverter.ToObjectTypes(objectTypes));
        }

        /// <summary>
        /// Only Marker and Name are copied into the new entry; the add runs through the dispatcher
        /// because _channels backs the bound Channels collection.
        /// </summary>
        public void AddChannel(IServerChannel channel)
        {
            if (channel == null)
            {
                throw new ArgumentNullException(nameof(channel));
            }

            var channelForSearching = new ChannelForSearching(channel.Marker, channel.Name);

            DispatcherService.Invoke(() => _channels.Add(channelForSearching), true);
        }
        
        public void ClearChannels()
        {
            DispatcherService.Invoke(() => _channels.Clear(), true);
        }

        public void RemoveChannel(IServerChannel channel)
        {
            // Matched by Marker on the calling thread; if no entry matches, nothing is removed.
            var ch = _channels.FirstOrDefault(x => x.Marker == channel.Marker);

            if (ch == null)
                return;

            DispatcherService.Invoke(() => _channels.Remove(ch), true);
        }
        
        public void RemoveChannel(ChannelForSearching channel)
        {
            DispatcherService.Invoke(() => _channels.Remove(channel), true);
        }

        /// <summary>
        /// A stored entry whose server is enabled becomes the live entry and is checked. If an
        /// entry with that marker already exists, only the existing one is checked.
        /// </summary>
        private void AddServerOfEvents(ServerForSearching storedServer)
        {
            var server = ConnectedServersProvider.FindEnabledServer(storedServer.Marker);
            if (server == null)
            {
                return;
            }
            
            storedServer.SetServer(server);
            ServerForSearching? restoredServer =
                _servers.FirstOrDefault(s => s.Marker == storedServer.Marker);

            if (restoredServer == null)
            {
                storedServer.IsChecked = true;
                _servers.Add(storedServer);
            }
            else
            {
                restoredServer.IsChecked = true;
            }
        }

        /// <summary>
        /// Only connected servers with an archive are queried; each query spans Unix second 1 to
        /// DateTime.MaxValue over all of the server's channels.
        /// </summary>
        public async Task InitializeArchiveAsync(IArchiveEventsReceiverReporter reporter, CancellationToken token)
        {
            var serversForSearching = Servers
                .Where(x => x.Server?.Archive is not null && x.IsConnected)
                .ToList();
            // Receivers are gathered so that the finally block disposes all of them even when a
            // query fails or is cancelled. The Add calls run synchronously while WhenAll
            // enumerates the lambdas, before each lambda's first await.
            var disposableReceivers = new List<IArchiveEventsReceiver<LogMessage>>();
            try
            {
                var daysLists = await Task.WhenAll(serversForSearching
                    .Where(s => s?.Server?.Archive is not null)
                    .Where(s => s.IsConnected)
                    .Select(async s =>
                    {
                        var channels = s.Server!.Channels
                            .Select(x => x.Marker).ToArray();
                        var logQuery = new LogQuery(DateTimeOffset.FromUnixTimeSeconds(1).DateTime, DateTime.MaxValue, channels);
                        var receiver = s.Server.Archive!.CreateSystemEventsReceiver();
                        disposableReceivers.Add(receiver);
                        var result = await receiver.GetAvailableDaysAsync(logQuery, reporter, token);
                        return(s.Marker, result);
                    }));

                // If any query throws, WhenAll rethrows, this line is skipped and the previous
                // cache stays as it was.
                FillCachedDates(daysLists);
            }
            finally
            {
                foreach (var receiver in disposableReceivers)
                {
                    receiver.Dispose();
                }
            }
        }

        /// <summary>
        /// Servers with no days are left out, and each remaining server maps to its earliest and
        /// latest day. For example, days 5, 2 and 9 of a month give Start day 2 and End day 9.
        /// ToDictionary throws if two entries share a marker.
        /// </summary>
        private void FillCachedDates(IReadOnlyList<(Marker m, IReadOnlyList<DateTime> days)> daysLists)
        {
            _cachedArchiveDates = daysLists
                .Where(x => x.days.Any())
                .ToDictionary(
                    item => item.m,
                    item => new CalendarDateRange(item.days.Min(), item.days.Max()));
            
            // Raised on whatever thread the awaited continuation resumes on.
            AvailableDatesLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// End is always today's date, and the cached end days are not used. Start is the earliest
        /// cached start among the requested servers that have cache entries. For example, with A
        /// starting on day 2 and B on day 10, the list [B, C] gives day 10, because C has no entry.
        /// </summary>
        public CalendarRange GetDateRange(IReadOnlyList<Marker> servers)
        {
            CalendarRange DefaultRange() => new()
            {
                Start = DateTime.MinValue,
                End = DateTime.Now.Date
            };

            // DateTime.MinValue is used as the start before archive days are loaded or when no
            // requested server has cached days.
            if (_cachedArchiveDates is null)
            {
                return DefaultRange();
            }

            if (!_cachedArchiveDates
                .Select(x => x.Key)
                .Intersect(servers)
                .Any())
            {
                return DefaultRange();
            }
            
            var start = _cachedArchiveDates != null && _cachedArchiveDates.Any() && servers.Any()
                ? _cachedArchiveDates
                    .Where(x => servers.Any(y => y == x.Key))
                    .Select(x => x.Value.Start)
                    .Min()
                : DateTime.MinValue;

            return new CalendarRange
            {
                Start = start,
                End = DateTime.Now.Date
            };
        }

        /// <summary>
        /// Handlers are detached first, including BeforeSave, so the final explicit save is the
        /// only one this instance triggers. The injected ChannelsWatcher is disposed here as well.
        /// </summary>
        public void Dispose()
        {
            SettingsStorage.BeforeSave -= Settings_BeforeSave;
            ((INotifyCollectionChanged)ConnectedServersProvider.EnabledServers).CollectionChanged -= EnabledServers_CollectionChanged;
            _changeNotificationWrapper.CollectionItemPropertyChanged -= Server_PropertyChanged;
            _changeNotificationWrapper.UnsubscribeFromAllEvents();
            ChannelsWatcher.Dispose();
            SaveSearchingSettings();
        }
    }
}
