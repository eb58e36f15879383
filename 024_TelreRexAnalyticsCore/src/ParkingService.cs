/*
 * Serves parking data by forwarding requests to the parking database, and turns license plate
 * recognition events into parking enter and exit records. It keeps a per-channel snapshot of
 * parking settings taken from the configuration manager and rebuilds it whenever the configuration
 * changes; recognition processing and modification strategies read that snapshot. When a parking
 * group no longer exists, either at startup or after a delete, the channels that still point at it
 * have their parking ID cleared in the configuration. Open, close and modification results are
 * announced through EditParking, and processed recognition batches through NewParking.
 */
namespace TelreRex.Analytics.Core
{
    using Microsoft.Extensions.Logging;
    using TelreRex.Analytics.Core.Configuration;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// represents ParkingService implementation
    /// </summary>
    public class ParkingService : IParkingService
    {
        /// <summary>
        /// Represents any ParkingDatabase implementation
        /// </summary>
        private IParkingDatabase Database { get; }

        private ILogger Logger { get; }

        /// <summary>
        /// Snapshot keyed by channel ID that holds only channels whose configuration has a license
        /// plate detector with parking settings. Each configuration change replaces the whole
        /// dictionary, so a reference taken earlier keeps the old contents.
        /// </summary>
        private IReadOnlyDictionary<int, ParkingSettings> Channels { get; set; }

        private IConfigurationManager ConfigManager { get; }

        private IChannelMarkerService MarkerService { get; }

        /// <summary>
        /// Set to an UnknownUser in the constructor and used only for the startup group check;
        /// modification requests carry their own user.
        /// </summary>
        private AuthorizedUser User { get; set; }

        /// <summary>
        /// Raised with database results after open, close and close-all calls, and after a car
        /// trace modification that returned at least one record.
        /// </summary>
        public event EventHandler<IReadOnlyList<ParkingEvent>> EditParking;
        /// <summary>
        /// Raised once for each ProcessParkingAsync call that found enabled parking settings, even
        /// when the batch produced no parking events.
        /// </summary>
        public event EventHandler<ParkingInfo> NewParking;

        /// <summary>
        /// Initiates new instance
        /// </summary>
        /// <param name="database"></param>
        public ParkingService(IParkingDatabase database, IConfigurationManager configManager, ILogger<IParkingService> logger, IChannelMarkerService markerService)
        {
            this.Database = database ?? throw new ArgumentNullException(nameof(database));
            this.Logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.ConfigManager = configManager ?? throw new ArgumentNullException(nameof(configManager));
            this.MarkerService = markerService ?? throw new ArgumentNullException(nameof(markerService));

            // Channels must be filled before the group check below, which compares them against
            // the database; the subscription then keeps the snapshot current.
            this.Channels = GetActiveParkingChannels();
            this.ConfigManager.CurrentConfigurationChanged += ConfigManager_CurrentConfigurationChanged;

            // The user is set before the check because the group request is built from it. A
            // constructor cannot await, so it blocks until the database answers, and any exception
            // from the database escapes the constructor.
            this.User = new UnknownUser();
            CheckParkingGroupsAsync().GetAwaiter().GetResult();
        }

        private async Task CheckParkingGroupsAsync()
        {
            var parkingGroups = await this.Database
                .GetAllParkingGroupsAsync(new GetAllParkingGroupsRequest(this.User), CancellationToken.None)
                .ConfigureAwait(false);

            var groupIds = parkingGroups.Select(g => g.ID).ToList();
            // Example: groups A and B exist, channel 1 points at A, channel 2 at C and channel 3
            // has no parking ID; only channel 2 is selected and has its parking ID cleared.
            var incorrectParkings = this.Channels.Where(ch => ch.Value.ParkingID.HasValue && !groupIds.Contains(ch.Value.ParkingID.Value)).ToList();
            NullifyParkingGroup(incorrectParkings.Select(incorrectParking => incorrectParking.Key));
        }

        private void NullifyParkingGroup(IEnumerable<int> channelIds)
        {
            // Works on a clone of the current configuration. Its channels are copied into a
            // mutable dictionary, which starts empty when the clone has none.
            ServerConfig config = ConfigManager.GetCurrentConfigClone();
            Dictionary<int, Channel> configChannels = config.Channels?.ToDictionary(x => x.Key, x => x.Value) ?? new Dictionary<int, Channel>();

            foreach (int channelId in channelIds)
            {
                configChannels.TryGetValue(channelId, out Channel channel);
                // Channels missing from the configuration or lacking a license plate detector are
                // skipped; only the first such detector on a channel is cleared.
                if (channel?.Analytics.Detectors.OfType<LicensePlateRecognitionDetectorSettings>().FirstOrDefault() != null)
                {
                    channel.Analytics.Detectors.OfType<LicensePlateRecognitionDetectorSettings>().First().Parking.ParkingID = null;
                    configChannels[channelId] = channel;
                    config.Channels = configChannels;
                    // An update is submitted once per cleared channel, each time with the same
                    // clone carrying every change made so far in this loop.
                    ConfigManager.TryUpdate(config);
                }
            }
        }

        private void ConfigManager_CurrentConfigurationChanged(object sender, EventArgs e)
        {
            // Rebuilds rather than edits the snapshot, so strategies already holding the previous
            // dictionary are unaffected.
            this.Channels = GetActiveParkingChannels();
        }

        private IReadOnlyDictionary<int, ParkingSettings> GetActiveParkingChannels()
        {
            // For each channel, the first license plate detector with non-null parking settings is
            // converted through the migration helper. Channels with no analytics, no detectors or
            // no such detector yield null and are dropped before the dictionary is built.
            return ConfigManager.CurrentConfiguration.Channels
                .Select(x => new
                {
                    id = x.Key,
                    enabled = x.Value.IsEnabled,
                    settings = x.Value.Analytics
                        ?.Detectors
                        ?.OfType<LicensePlateRecognitionDetectorSettings>()
                        ?.Where(ds => ds.Parking != null)
                        ?.Select(ds => MigrateFromObsoletePropertiesHelper.ToParkingSettings(ds.Parking))
                        ?.FirstOrDefault()
                })
                .Where(x => x.settings != null)
                .ToDictionary(x => x.id, x => x.settings);
        }

        private ParkingSettings GetLicensePlateDetector(int channelID)
        {
            // Null means the channel has no parking configuration in the current snapshot.
            if (Channels.TryGetValue(channelID, out var parkingSettings))
            {
                return parkingSettings;
            }

            return null;
        }

        /// <summary>
        /// Find parking
        /// </summary>
        /// <param name="request"></param>
        Task<IReadOnlyList<Guid>> IParkingService.FindParkingAsync(FindParkingRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            return this.Database.FindParkingAsync(request, cancellationToken);
        }

        /// <summary>
        /// Gets parking
        /// </summary>
        /// <param name="request"></param>
        Task<IReadOnlyList<ParkingEvent>> IParkingService.GetParkingAsync(GetParkingRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            return this.Database.GetParkingAsync(request, cancellationToken);
        }

        Task<ParkingGroup> IParkingService.AddParkingGroupAsync(AddParkingGroupRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            return this.Database.AddParkingGroupAsync(request, cancellationToken);
        }

        Task<ParkingGroup> IParkingService.EditParkingGroupAsync(EditParkingGroupRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            return this.Database.EditParkingGroupAsync(request, cancellationToken);
        }

        async Task IParkingService.DeleteParkingGroupAsync(DeleteRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // The group is removed from the database first, so a failed delete leaves the
            // configuration untouched. Channels referring to the group are then found in the
            // snapshot and cleared. Example: deleting group G while channels 4 and 7 use G clears
            // the parking ID on both.
            await this.Database.DeleteParkingGroupAsync(request, cancellationToken).ConfigureAwait(false);

            var incorrectParking = this.Channels
                .Where(ch => ch.Value.ParkingID is Guid id && id == request.ID).Select(ch => ch.Key).ToList();
            // An empty list means no channel uses this group.
            if (incorrectParking.Count > 0)
            {
                NullifyParkingGroup(incorrectParking);
            }
        }

        Task<IReadOnlyList<ParkingGroup>> IParkingService.GetAllParkingGroupsAsync(GetAllParkingGroupsRequest request, CancellationToken cancellationToken)
        {
            return this.Database.GetAllParkingGroupsAsync(request, cancellationToken);
        }

        /// <summary>
        /// Opens parking
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        async Task<ParkingEvent> IParkingService.OpenParkingAsync(OpenParkingRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            var result = await this.Database.OpenParkingAsync(request, cancellationToken).ConfigureAwait(false);

            // Listeners are notified only after the database call succeeds; the single result is
            // wrapped in an array to fit the list-based event.
            this.EditParking?.Invoke(this, new[] { result });

            return result;
        }

        /// <summary>
        /// Closes parking
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        async Task<ParkingEvent> IParkingService.CloseParkingAsync(CloseParkingRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            var result = await this.Database.CloseParkingAsync(request, cancellationToken).ConfigureAwait(false);

            this.EditParking?.Invoke(this, new[] { result });

            return result;
        }

        /// <summary>
        /// Closes all parking
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        async Task<IReadOnlyList<ParkingEvent>> IParkingService.CloseAllParkingAsync(CloseAllParkingRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            var result = await this.Database.CloseAllParkingAsync(request, cancellationToken).ConfigureAwait(false);

            // The database result list is passed on as is, so listeners receive the same instance
            // that is returned.
            this.EditParking?.Invoke(this, result);

            return result;
        }

        /// <summary>
        /// Returns active parking
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<IReadOnlyList<ParkingEvent>> IParkingService.GetActiveParkingAsync(GetActiveParkingRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            return this.Database.GetActiveParkingAsync(request, cancellationToken);
        }

        /// <summary>
        /// Process license plate events to parking
        /// </summary>
        /// <param name="request"></param>
        public async Task<ParkingInfo> ProcessParkingAsync(ProcessParkingRequest request, CancellationToken cancellationToken)
        {
            var parkingSettings = GetLicensePlateDetector(request.ChannelID);
            // Settings that are missing and settings that are disabled both end processing with a
            // null result, and no event is raised.
            if (parkingSettings?.IsEnabled != true)
            {
                return null;
            }

            // Every event is wrapped with the channel's settings. All of them go into the result,
            // but only recognized ones are used to build parking events.
            var trackingEvents = request.Events
                .Select(x => new ParkingTrackingEvent(x, parkingSettings))
                .ToArray();

            var recognizedEvents = trackingEvents
                .Where(x => x.IsRecognized)
                .ToList();

            var parkingEvents = await GetParkingEventsAsync(recognizedEvents, parkingSettings, request.ChannelID, cancellationToken).ConfigureAwait(false);

            var result = new ParkingInfo(trackingEvents, parkingEvents);

            this.NewParking?.Invoke(this, result);

            return result;
        }

        public async Task ProcessCarTraceModificationAsync(ModifyParkingRequest request, CancellationToken cancellationToken)
        {
            var resolver = new ModifyStrategy();
            // A new resolver is created on each call and given the current channel snapshot and
            // the request's own user. The cancellation token is captured by the strategies rather
            // than passed to ExecuteAsync.
            var strategy = resolver.GetStrategy(request.CarTraceModification, Channels, MarkerService, Database, request.User, cancellationToken);

            var result = await strategy.ExecuteAsync().ConfigureAwait(false);
            // An empty result raises no EditParking event.
            if (result.Count > 0)
            {
                EditParking?.Invoke(this, result);
            }
        }

        /// <summary>
        /// Events are handled one at a time in input order, each awaiting its own entry lookup. The
        /// enter direction is tested first, so an event whose direction matches both the enter and
        /// exit settings is treated as an entry; directions matching neither are ignored.
        /// </summary>
        private async Task<IReadOnlyList<ParkingEvent>> GetParkingEventsAsync(IReadOnlyList<ParkingTrackingEvent> request, ParkingSettings parking, int channelID, CancellationToken cancellationToken)
        {
            var parkingEvents = new List<ParkingEvent>();
            foreach (var ev in request)
            {
                if (ev.Direction == parking.Enter?.Direction)
                {
                    var enterTraceResult = await ProcessEventsAsync(ev, parking.ParkingID, cancellationToken).ConfigureAwait(false);
                    // A new entry is produced only when no open entry is found for this plate,
                    // country and parking ID. A failed lookup also returns null, so it also yields
                    // a new entry.
                    if (enterTraceResult == null)
                    {
                        var parkingEnterEvent = GetParkingEnterEvent(parking.ParkingID, channelID, ev);

                        parkingEvents.Add(parkingEnterEvent);
                    }
                }
                else if (ev.Direction == parking.Exit?.Direction)
                {
                    var enterTraceResult = await ProcessEventsAsync(ev, parking.ParkingID, cancellationToken).ConfigureAwait(false);
                    // An exit is produced only when a matching entry with enter properties exists;
                    // otherwise, including after a failed lookup, the event is dropped. Example:
                    // an exit read for a plate whose stored entry has ID G yields an exit event
                    // with ID G.
                    if (enterTraceResult?.Enter != null)
                    {
                        var parkingExitEvent = GetParkingExitEvent(parking.ParkingID, ev, channelID, enterTraceResult);

                        parkingEvents.Add(parkingExitEvent);
                    }
                }
            }

            return parkingEvents;
        }

        private ParkingExitEvent GetParkingExitEvent(Guid? parkingID, ParkingTrackingEvent ev, int channelID, ParkingEvent enter)
        {
            // The exit reuses the stored entry's ID and enter properties so that it completes that
            // record. Only the exit side comes from the new event, and its channel string is null
            // when the marker service returns no marker.
            return new ParkingExitEvent()
            {
                ID = enter.ID,
                ParkingID = parkingID,
                Number = ev.Number,
                Country = ev.Country,
                Enter = new ParkingEventProperties()
                {
                    Channel = enter.Enter.Channel,
                    TraceID = enter.Enter.TraceID,
                    Timestamp = enter.Enter.Timestamp
                },
                Exit = new ParkingEventProperties()
                {
                    Channel = MarkerService.GetMarker(channelID)?.AsString(),
                    TraceID = ev.TraceID,
                    Timestamp = ev.Time
                }
            };
        }

        private ParkingEnterEvent GetParkingEnterEvent(Guid? parkingID, int channelID, ParkingTrackingEvent ev)
        {
            // Each new entry gets a fresh GUID and no exit side.
            return new ParkingEnterEvent()
            {
                ID = Guid.NewGuid(),
                ParkingID = parkingID,
                Number = ev.Number,
                Country = ev.Country,
                Enter = new ParkingEventProperties()
                {
                    Channel = MarkerService.GetMarker(channelID)?.AsString(),
                    TraceID = ev.TraceID,
                    Timestamp = ev.Time
                },
                Exit = null
            };
        }

        private async Task<ParkingEvent> ProcessEventsAsync(ParkingTrackingEvent ev, Guid? parkingID, CancellationToken cancellationToken)
        {
            // The lookup is keyed by plate number, country and the channel's parking ID, which may
            // be null.
            var enterTraceRequest = new GetEnterTraceRequest()
            {
                Number = ev.Number,
                Country = ev.Country,
                ParkingID = parkingID
            };

            ParkingEvent enter = null;
            // Any exception, cancellation included, is logged and swallowed, and null is returned,
            // which callers cannot tell apart from no entry being found.
            try
            {
                enter = await this.Database.GetEnterTraceAsync(enterTraceRequest, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "GetEnterTrace failed!");
            }

            return enter;
        }
    }
}
