/*
 * Shows a set of analytics events on object maps and on a timeline, and keeps the map, the
 * highlighted objects and the timeline position in step with one selected event. The incoming
 * events are sorted by timestamp, projected into map events through a channel lookup, and then
 * into one-second timeline intervals. SelectedEvent is the shared state: the player, the position
 * command, the camera command and the initial setup all move through the view model by writing it.
 * Writing SelectedEvent may switch SelectedMap and highlights matching pins and cameras. Writing
 * SelectedMap rebuilds the map view model and the camera list. A double-click opens an expanded
 * view that steps through AnalyticsEvents with its own cursor.
 */
using Catel;
using Catel.Data;
using Catel.MVVM;
using Catel.Services;
using TelreRex.Client;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Services;
using TelreRex.Client.SDK.Services.BackgroundTaskService;
using TelreRex.Client.ViewModels;
using TelreRex.Common;
using TelreRex.ObjectMap.EventsOnMap;
using TelreRex.UICommon;
using TelreRex.UICommon.Collections;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using IDispatcherService = Catel.Services.IDispatcherService;

namespace TelreRex.ObjectMap.ViewModels
{
    public class EventsOnMapViewModel : ViewModelBase
    {
        /// <summary>
        /// Projects each analytics event into a map event through CreateEvent; the timestamp walks
        /// in InitializeAsync, PositionChangedCommandExecute and ShowCamera rely on this following
        /// the chronological order of its source.
        /// </summary>
        private readonly SynchronizedObservableCollection<IObjectOnMapEvent, AnalyticsEventViewModel> _objectOnMapEvents;
        private readonly SynchronizedObservableCollection<RecordInterval, IObjectOnMapEvent> _timelineRecords;
        private readonly IObjectMapProvider _objectMapProvider;
        private readonly IAnalyticsLinkService _analyticsLinkService;
        private readonly IViewModelFactory _viewModelFactory;
        private readonly IAppOptions _appOptions;
        private readonly IBackgroundTaskService _backgroundTaskService;
        /// <summary>
        /// Player that steps through AnalyticsEvents by reading and writing SelectedEvent, so
        /// playback drives the same selection logic as user clicks.
        /// </summary>
        private readonly Player<AnalyticsEventViewModel> _player;

        public EventsOnMapViewModel(
            ConstructorArgs args,
            IObjectMapProvider objectMapProvider,
            IAnalyticsLinkService analyticsLinkService,
            IViewModelFactory viewModelFactory,
            IAppOptions appOptions,
            IBackgroundTaskService backgroundTaskService)
        {
            if (args is null) throw new ArgumentNullException(nameof(args));
            _objectMapProvider = objectMapProvider ?? throw new ArgumentNullException(nameof(objectMapProvider));
            _analyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));
            _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            _appOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));
            _backgroundTaskService = backgroundTaskService ?? throw new ArgumentNullException(nameof(backgroundTaskService));

            // Sorting once here is what puts AnalyticsEvents, ObjectOnMapEvents and the timeline
            // in chronological order.
            var analyticsEvents = new ObservableCollection<AnalyticsEventViewModel>(args.Events.OrderBy(item => item.Timestamp));
            AnalyticsEvents = new ReadOnlyObservableCollection<AnalyticsEventViewModel>(analyticsEvents);
            _objectOnMapEvents = new SynchronizedObservableCollection<IObjectOnMapEvent, AnalyticsEventViewModel>(
                analyticsEvents,
                CreateEvent,
                DestroyEvent);
            ObjectOnMapEvents = new ReadOnlyObservableCollection<IObjectOnMapEvent>(_objectOnMapEvents);

            Maps = _objectMapProvider.Maps;

            EventDoubleClickCommand = new Command<AnalyticsEventViewModel>(EventDoubleClick);
            SaveEventCommand = new Command<AnalyticsEventViewModel>(SaveEvent);
            SaveGifEventCommand = new Command<AnalyticsEventViewModel>(SaveGifEvent);
            ShowCameraCommand = new Command<ObjectMapCamera>(ShowCamera);
            SelectMapCommand = new Command<ObjectMapTransition>(DoTransition);
            PositionChangedCommand = new Command<DateTime>(PositionChangedCommandExecute);

            // Each event becomes a one-second Motion interval starting at its timestamp; for
            // example, an event at 10:00:00 covers 10:00:00 to 10:00:01.
            _timelineRecords = new SynchronizedObservableCollection<RecordInterval, IObjectOnMapEvent>(
                ObjectOnMapEvents,
                static @event => new RecordInterval(@event.Timestamp, @event.Timestamp.Add(TimeSpan.FromSeconds(1.0)), RecordingContent.Motion, null, null));
            TimelineRecords = new SortedReadOnlyObservableCollection<RecordInterval>(_timelineRecords, new object());

            // The getter and setter lambdas route every playback step through SelectedEvent, so
            // OnPropertyChanged updates the map highlighting and the timeline as the player
            // advances.
            _player = new Player<AnalyticsEventViewModel>(
                AnalyticsEvents,
                () => SelectedEvent,
                item => SelectedEvent = item,
                static item => item.Timestamp);
            PlayerControlsViewModel = _viewModelFactory.CreateViewModel<PlayerControlsViewModel>(_player);

            // Set before InitializeAsync selects the first event, so that first selection can
            // already switch maps.
            IsMapSwitchAutomatic = true;
        }

        /// <summary>
        /// Keeps only the selected map's cameras whose marker appears in at least one event,
        /// comparing markers by equality in a HashSet rather than through
        /// IObjectOnMapEvent.Matches. It runs at the end of the SelectedMap branch, after
        /// SelectedMapVm has been rebuilt.
        /// </summary>
        private void InitializeCameras()
        {
            var markersEvents = new HashSet<Marker>(ObjectOnMapEvents.Select(x => x.Marker));
            CamerasVm = new ObservableCollection<ObjectMapCameraViewModel>(
                SelectedMapVm!.CamerasVM.Where(x => markersEvents.Contains(x.Camera.Marker)));
        }

        /// <summary>
        /// Selecting the first map runs the SelectedMap branch, which builds the map view model.
        /// With events present, the range is padded by 5 s on each side: events from 10:00:00 to
        /// 10:02:00 give 09:59:55 to 10:02:05. Selecting the first event then runs the
        /// SelectedEvent branch. With no events, TimelineRange and TimelinePosition keep their
        /// defaults.
        /// </summary>
        protected override Task InitializeAsync()
        {
            var map = Maps.FirstOrDefault();
            SelectedMap = map;
            if (ObjectOnMapEvents.Count > 0)
            {
                var first = ObjectOnMapEvents.First();
                TimelinePosition = first.Timestamp;
                TimelineRange = (
                    first.Timestamp.Subtract(TimeSpan.FromSeconds(5.0)),
                    ObjectOnMapEvents.Last().Timestamp.Add(TimeSpan.FromSeconds(5.0)));
                SelectedEvent = first.OriginalEvent;
            }
            return base.InitializeAsync();
        }

        protected override Task CloseAsync()
        {
            // The player is disposed before the map view model is torn down.
            _player.Dispose();
            DestroyMapViewModel();
            if (SelectedMapVm is not null)
            {
                CatelViewModelHelper.Destroy(SelectedMapVm);
            }
            return base.CloseAsync();
        }
        #region Properties
        /// <summary>
        /// Writing this runs the SelectedMap branch of OnPropertyChanged, which replaces
        /// SelectedMapVm and rebuilds CamerasVm.
        /// </summary>
        public ObjectMap? SelectedMap
        {
            get => GetValue<ObjectMap?>(SelectedMapProperty);
            set => SetValue(SelectedMapProperty, value);
        }

        public static readonly PropertyData SelectedMapProperty = RegisterProperty<EventsOnMapViewModel, ObjectMap?>(x => x.SelectedMap);

        public SelectedMapViewModel? SelectedMapVm
        {
            get => GetValue<SelectedMapViewModel?>(SelectedMapVmProperty);
            private set => SetValue(SelectedMapVmProperty, value);
        }

        public static readonly PropertyData SelectedMapVmProperty = RegisterProperty<EventsOnMapViewModel, SelectedMapViewModel?>(x => x.SelectedMapVm);

        /// <summary>
        /// Follows the selected event's timestamp; it is set only from
        /// SetObjectsActivityAndPosition and InitializeAsync.
        /// </summary>
        public DateTime? TimelinePosition
        {
            get => GetValue<DateTime?>(TimelinePositionProperty);
            private set => SetValue(TimelinePositionProperty, value);
        }

        public static readonly PropertyData TimelinePositionProperty = RegisterProperty<EventsOnMapViewModel, DateTime?>(x => x.TimelinePosition);


        public ISortedReadOnlyObservableCollection<RecordInterval> TimelineRecords
        {
            get => GetValue<ISortedReadOnlyObservableCollection<RecordInterval>>(TimelineRecordsProperty);
            private set => SetValue(TimelineRecordsProperty, value);
        }

        public static readonly PropertyData TimelineRecordsProperty = RegisterProperty<EventsOnMapViewModel, ISortedReadOnlyObservableCollection<RecordInterval>>(x => x.TimelineRecords);

        public (DateTime MinTime, DateTime MaxTime) TimelineRange
        {
            get => GetValue<(DateTime MinTime, DateTime MaxTime)>(TimelineRangeProperty);
            set => SetValue(TimelineRangeProperty, value);
        }

        public static readonly PropertyData TimelineRangeProperty = RegisterProperty<EventsOnMapViewModel, (DateTime MinTime, DateTime MaxTime)>(x => x.TimelineRange);

        /// <summary>
        /// Central selection state, written by the player, the commands and the expanded-event
        /// flow.
        /// </summary>
        public AnalyticsEventViewModel? SelectedEvent
        {
            get => GetValue<AnalyticsEventViewModel?>(SelectedEventProperty);
            set => SetValue(SelectedEventProperty, value);
        }

        #region Analytics events

        public static readonly PropertyData SelectedEventProperty = RegisterProperty<EventsOnMapViewModel, AnalyticsEventViewModel?>(x => x.SelectedEvent);

        #endregion Analytics events
        /// <summary>
        /// When true, selecting an event that is not on the current map moves to the first map that
        /// has a matching camera or pin.
        /// </summary>
        public bool IsMapSwitchAutomatic
        {
            get => GetValue<bool>(IsMapSwitchAutomaticProperty);
            set => SetValue(IsMapSwitchAutomaticProperty, value);
        }

        public static readonly PropertyData IsMapSwitchAutomaticProperty = RegisterProperty<EventsOnMapViewModel, bool>(x => x.IsMapSwitchAutomatic);

        /// <summary>
        /// Not null only while EventDoubleClick is awaiting the expanded view.
        /// </summary>
        public ExpandedEventViewModel? ExpandedEventViewModel
        {
            get => GetValue<ExpandedEventViewModel?>(ExpandedEventViewModelProperty);
            private set => SetValue(ExpandedEventViewModelProperty, value);
        }

        public static readonly PropertyData ExpandedEventViewModelProperty = RegisterProperty<EventsOnMapViewModel, ExpandedEventViewModel?>(x => x.ExpandedEventViewModel);

        public ObservableCollection<ObjectMapCameraViewModel> CamerasVm
        {
            get => GetValue<ObservableCollection<ObjectMapCameraViewModel>>(CamerasVmProperty);
            private set => SetValue(CamerasVmProperty, value);
        }
        public static readonly PropertyData CamerasVmProperty = RegisterProperty<EventsOnMapViewModel, ObservableCollection<ObjectMapCameraViewModel>>(x => x.CamerasVm);
        #endregion Properties
        #region Commands
        public Command<DateTime> PositionChangedCommand { get; }
        public Command<ObjectMapTransition> SelectMapCommand { get; }
        public Command<ObjectMapCamera> ShowCameraCommand { get; }
        public Command<AnalyticsEventViewModel> EventDoubleClickCommand { get; }
        public Command<AnalyticsEventViewModel> SaveEventCommand { get; }
        public Command<AnalyticsEventViewModel> SaveGifEventCommand { get; }
        #endregion Commands

        public ReadOnlyObservableCollection<ObjectMap> Maps { get; }
        public ReadOnlyObservableCollection<IObjectOnMapEvent> ObjectOnMapEvents { get; }
        public ReadOnlyObservableCollection<AnalyticsEventViewModel> AnalyticsEvents { get; }
        public PlayerControlsViewModel PlayerControlsViewModel { get; }
        /// <summary>
        /// Cursor used by the expanded view's next and previous navigation. It is kept separate
        /// from SelectedEvent, so stepping there does not move the map or the timeline.
        /// </summary>
        private AnalyticsEventViewModel? SelectedAnalyticsEvents { get; set; }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(SelectedEvent):
                    {
                        // Finds the map event that wraps the selected analytics event, or null
                        // when nothing is selected.
                        var selectedEventOnMap = SelectedEvent is not null ? ObjectOnMapEvents.FirstOrDefault(e => e.OriginalEvent == SelectedEvent) : null;

                        if (IsMapSwitchAutomatic && selectedEventOnMap is not null)
                        {
                            // Switches maps only when the current map has no camera or pin
                            // matching the event and some other map has one.
                            if (!HasTheMapObjects(SelectedMap, selectedEventOnMap))
                            {
                                var map = Maps.FirstOrDefault((m) => HasTheMapObjects(m, selectedEventOnMap));
                                if (map is not null)
                                {
                                    // The old map's use count is decremented and the new one's is
                                    // incremented around the switch.
                                    SelectedMap?.DecrementUsing();
                                    SelectedMap = map;
                                    SelectedMap?.Increment();
                                    // Setting SelectedMap above re-enters this method through the
                                    // SelectedMap branch, which already applies the highlighting
                                    // for this event, so that step is skipped here.
                                    break;
                                }
                            }
                        }

                        // Also runs when SelectedEvent is null, which clears every active flag on
                        // the current map.
                        SetObjectsActivityAndPosition(SelectedMapVm, selectedEventOnMap);
                        break;
                    }
                case nameof(SelectedMap):
                    {
                        if (SelectedMapVm is not null)
                        {
                            DestroyMapViewModel();
                        }

                        if (SelectedMap is not null)
                        {
                            // The map image is initialised before the view model that displays it
                            // is created.
                            SelectedMap.InitImage();
                            SelectedMapVm = _viewModelFactory.CreateViewModel<SelectedMapWithVirtualObjectsViewModel>(SelectedMap);
                        }

                        var selectedEventOnMap = SelectedEvent is not null ? ObjectOnMapEvents.FirstOrDefault(e => e.OriginalEvent == SelectedEvent) : null;
                        // A freshly created map view model is only highlighted when an event is
                        // selected.
                        if (selectedEventOnMap is not null)
                        {
                            SetObjectsActivityAndPosition(SelectedMapVm, selectedEventOnMap);
                        }
                        InitializeCameras();
                        break;
                    }
            }
            base.OnPropertyChanged(args);
        }

        /// <summary>
        /// Returns false for a null map; otherwise true when any camera or pin marker on the map
        /// matches the event.
        /// </summary>
        private static bool HasTheMapObjects(ObjectMap? map, IObjectOnMapEvent eventOnMap)
        {
            if (map is null)
            {
                return false;
            }
            return map.Cameras.Any(cam => eventOnMap.Matches(cam.Marker)) ||
                map.Pins.Any(pin => eventOnMap.Matches(pin.Marker));
        }

        /// <summary>
        /// Sets the flag on every pin and camera, true only for those matching the event, so a null
        /// event deactivates them all. Pins without a PinModel are always inactive. The timeline
        /// only moves for a non-null event.
        /// </summary>
        private void SetObjectsActivityAndPosition(SelectedMapViewModel? mapViewModel, IObjectOnMapEvent? selectedEventOnMap)
        {
            if (mapViewModel is null)
            {
                return;
            }

            foreach (var pin in mapViewModel.PinsVM)
            {
                pin.IsActive = selectedEventOnMap is not null && pin.PinModel is not null && selectedEventOnMap.Matches(pin.PinModel.Marker);
            }

            foreach (var camera in mapViewModel.CamerasVM)
            {
                camera.IsActive = selectedEventOnMap is not null && selectedEventOnMap.Matches(camera.Camera.Marker);
            }

            if (selectedEventOnMap is not null)
            {
                TimelinePosition = selectedEventOnMap.Timestamp;
            }
        }

        /// <summary>
        /// Selects the event nearest to the position. eventBefore is the first event at or after
        /// the position, and eventAfter is the last event strictly before it. With events at
        /// 10:00:00 and 10:00:10 and a position of 10:00:04, the distances are 4 s and 6 s, so
        /// 10:00:00 wins. On a 5 s tie the strict comparison picks the later event. Past the last
        /// event, only eventAfter exists. With no events, nothing changes.
        /// </summary>
        private void PositionChangedCommandExecute(DateTime position)
        {
            var eventBefore = ObjectOnMapEvents.SkipWhile(@event => @event.Timestamp < position).FirstOrDefault();
            var eventAfter = ObjectOnMapEvents.TakeWhile(@event => @event.Timestamp < position).LastOrDefault();
            var nearestEvent =
                eventBefore is not null && eventAfter is not null
                    ? position - eventAfter.Timestamp < eventBefore.Timestamp - position ? eventAfter : eventBefore
                    : eventBefore ?? eventAfter;
            if (nearestEvent is not null)
            {
                SelectedEvent = nearestEvent.OriginalEvent;
            }
        }

        /// <summary>
        /// Runs as async void from a command, so every exception is swallowed here. The finally
        /// block destroys the expanded view model and clears the property whether the view
        /// completes or fails.
        /// </summary>
        private async void EventDoubleClick(AnalyticsEventViewModel @event)
        {
            _player.Pause();

            try
            {
                SelectedAnalyticsEvents = @event;
                // Hands the expanded view delegates that navigate AnalyticsEvents through
                // SelectedAnalyticsEvents, plus a no-op callback.
                ExpandEventParameter param = new(@event, GetNextItemAsync, GetPrevItemAsync, CanMoveNext, CanMovePrev, GetCollectionCount, (o) => { });
                ExpandedEventViewModel = _viewModelFactory.CreateViewModel<ExpandedEventViewModel>(param);
                if (ExpandedEventViewModel is not null)
                {
                    // Continues on the captured context so the property updates in finally happen
                    // on the same context as the caller.
                    await ExpandedEventViewModel.Completion.ConfigureAwait(true);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (ExpandedEventViewModel is not null)
                {
                    CatelViewModelHelper.Destroy(ExpandedEventViewModel);
                }
                ExpandedEventViewModel = null;
            }
        }

        /// <summary>
        /// Playback is paused first, and a new saver is created for each call.
        /// </summary>
        private void SaveEvent(AnalyticsEventViewModel @event)
        {
            _player.Pause();
            var eventSaver = new AnalyticsEventSaver(_appOptions, _backgroundTaskService);

            eventSaver.SaveEvent(@event);
        }

        private void SaveGifEvent(AnalyticsEventViewModel @event)
        {
            _player.Pause();
            var eventSaver = new AnalyticsEventSaver(_appOptions, _backgroundTaskService);

            eventSaver.SaveGifEvent(@event);
        }

        /// <summary>
        /// When the selected event already belongs to this camera, it is opened in the expanded
        /// view. Otherwise the code searches forward from the selected event for the next event on
        /// this camera, then backward for the previous one. With no selected event, SkipWhile skips
        /// everything and TakeWhile keeps everything, so the last matching event in the whole list
        /// is chosen.
        /// </summary>
        private void ShowCamera(ObjectMapCamera camera)
        {
            var selectedEventOnMap = SelectedEvent is not null ? ObjectOnMapEvents.FirstOrDefault(e => e.OriginalEvent == SelectedEvent) : null;
            if (selectedEventOnMap is not null && selectedEventOnMap.Matches(camera.Marker))
            {
                EventDoubleClick(SelectedEvent!);
                return;
            }

            var nextEvent = ObjectOnMapEvents
                .SkipWhile(e => e.OriginalEvent != SelectedEvent)
                .FirstOrDefault(e => e.Matches(camera.Marker));
            if (nextEvent is not null)
            {
                SelectedEvent = nextEvent.OriginalEvent;
            }
            else
            {
                var prevEvent = ObjectOnMapEvents
                    .TakeWhile(e => e.OriginalEvent != SelectedEvent)
                    .LastOrDefault(e => e.Matches(camera.Marker));
                if (prevEvent is not null)
                {
                    SelectedEvent = prevEvent.OriginalEvent;
                }
            }
        }

        /// <summary>
        /// An unknown map ID leaves the selection unchanged.
        /// </summary>
        private void DoTransition(ObjectMapTransition transition)
        {
            var map = Maps.FirstOrDefault(m => m.ID == transition.NextMapID);
            if (map is not null)
            {
                SelectedMap = map;
            }
        }

        /// <summary>
        /// Decrements the use count before destroying the view model, then clears the property so
        /// later checks see no map view model.
        /// </summary>
        private void DestroyMapViewModel()
        {
            if (SelectedMapVm is not null)
            {
                SelectedMapVm.DecrementUsing();
                CatelViewModelHelper.Destroy(SelectedMapVm);
                SelectedMapVm = null;
            }
        }

        /// <summary>
        /// Looks up the channel for the event source; a match yields an event carrying the
        /// channel's marker and unique marker, and no match yields a stub wrapping the event.
        /// </summary>
        private IObjectOnMapEvent CreateEvent(AnalyticsEventViewModel analyticsEvent)
        {
            var channel = _analyticsLinkService.FindMatchingChannelRealtime(analyticsEvent.Source);
            if (channel is not null)
            {
                return new AnalyticsEventOnMap(analyticsEvent, channel.Marker, channel.UniqueMarker);
            }

            return new EventOnMapStub(analyticsEvent);
        }

        private void DestroyEvent(IObjectOnMapEvent ev)
        {
        }

        /// <summary>
        /// Advances the cursor unless it is already last, then returns the cursor. With three
        /// events and the cursor at index 2, 3 is greater than 2, so the cursor stays. A cursor not
        /// found in the list gives index -1 + 1 = 0, which is the first event.
        /// </summary>
        private Task<AnalyticsEventViewModel?> GetNextItemAsync()
        {
            int indexItem = AnalyticsEvents.IndexOf(SelectedAnalyticsEvents!) + 1;
            if (indexItem <= AnalyticsEvents.Count - 1)
            {
                SelectedAnalyticsEvents = AnalyticsEvents[indexItem];
            }
            return Task.FromResult(SelectedAnalyticsEvents);
        }

        /// <summary>
        /// Moves the cursor back unless it is already at index 0, then returns the cursor unchanged
        /// or updated.
        /// </summary>
        private Task<AnalyticsEventViewModel?> GetPrevItemAsync()
        {
            var indexItem = AnalyticsEvents.IndexOf(SelectedAnalyticsEvents!) - 1;
            if (indexItem >= 0)
            {
                SelectedAnalyticsEvents = AnalyticsEvents[indexItem];
            }
            return Task.FromResult(SelectedAnalyticsEvents);
        }

        /// <summary>
        /// True while the cursor is not the last event.
        /// </summary>
        private bool CanMoveNext()
        {
            return (AnalyticsEvents.IndexOf(SelectedAnalyticsEvents!) + 1) <= AnalyticsEvents.Count - 1;
        }

        /// <summary>
        /// True while the cursor is past index 0.
        /// </summary>
        private bool CanMovePrev()
        {
            return (AnalyticsEvents.IndexOf(SelectedAnalyticsEvents!) - 1) >= 0;
        }

        private int GetCollectionCount()
        {
            return AnalyticsEvents.Count;
        }

        /// <summary>
        /// Carries the events to display; null is rejected, and any order is accepted because the
        /// constructor sorts them by timestamp.
        /// </summary>
        public class ConstructorArgs
        {
            public IEnumerable<AnalyticsEventViewModel> Events { get; }

            public ConstructorArgs(IEnumerable<AnalyticsEventViewModel> events)
            {
                Events = events ?? throw new ArgumentNullException(nameof(events));
            }
        }
    }
}
