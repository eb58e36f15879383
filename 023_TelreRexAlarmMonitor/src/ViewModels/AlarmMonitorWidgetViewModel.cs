/*
 * A widget view model that shows either an alarm video panel or an editor, depending on edit mode.
 * It keeps the widget's stored profile ID, the SelectedProfile property and the profiles service
 * in step with each other. Alarm events from the event source are checked against the device
 * setting's schedule and the source channel. Events that pass are registered on one shared alarm
 * monitor model for a retention time, and a sound is queued when one is configured. The panel is
 * rebuilt when the selected profile or its grid's rectangles change, and CloseAsync removes the
 * subscriptions made here.
 */
using System.Collections.ObjectModel;
using Catel;
using Catel.Data;
using Catel.MVVM;
using TelreRex.AlarmMonitor.Models;
using TelreRex.AlarmMonitor.Profile;
using TelreRex.Client;
using TelreRex.Client.ViewModels;
using TelreRex.Common;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.UICommon;
using System;
using System.Linq;
using System.Collections.Specialized;
using System.ComponentModel;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Sound;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.AlarmMonitor.ViewModels
{
    /// <summary>
    /// Тревожный монитор
    /// </summary>
    public sealed class AlarmMonitorWidgetViewModel : WidgetViewModelBase<AlarmMonitorWidget>
    {
        /// <summary>
        /// Видео-панель
        /// </summary>
        public static readonly PropertyData AlarmVideoPanelViewModelProperty =
            RegisterProperty<AlarmMonitorWidgetViewModel, AlarmPanelViewModel>(
                x => x.AlarmVideoPanelViewModel);

        /// <summary>
        /// Редактор тревожного монитора
        /// </summary>
        public static readonly PropertyData AlarmMonitorEditorViewModelProperty =
            RegisterProperty<AlarmMonitorWidgetViewModel, AlarmMonitorEditorViewModel>(
                x => x.AlarmMonitorEditorViewModel);

        /// <summary>
        /// ViewModel, отображаемая в данный момент
        /// </summary>
        public static readonly PropertyData CurrentViewModelProperty = RegisterProperty<AlarmMonitorWidgetViewModel, ViewModelBase>(x => x.CurrentViewModel);

        /// <summary>
        /// Выбранный профиль
        /// </summary>
        public static readonly PropertyData SelectedProfileProperty =
            RegisterProperty<AlarmMonitorWidgetViewModel, AlarmMonitorProfile>(x => x.SelectedProfile);

        /// <summary>
        /// Created once in the constructor and handed to every panel view model built later, so
        /// panels replaced on a profile or grid change all work against the same alarm state.
        /// </summary>
        private readonly AlarmMonitor.Models.AlarmMonitor _alarmMonitor;
        /// <summary>
        /// Holds the PropertyChanged subscription on the selected profile's CellGrid; it is null
        /// when no profile or grid is selected and is disposed before each new profile is applied
        /// and on close.
        /// </summary>
        private Common.DisposableToken<CellGrid> _gridNotifications;

        /// <summary>
        /// ViewModel, отображаемая в данный момент
        /// </summary>
        [DisableDependencyCheck]
        public ViewModelBase CurrentViewModel
        {
            get => GetValue<ViewModelBase>(CurrentViewModelProperty);
            // Only this class assigns it: the editor in edit mode, otherwise the alarm panel.
            private set => SetValue(CurrentViewModelProperty, value);
        }

        /// <summary>
        /// Выбранный профиль
        /// </summary>
        public AlarmMonitorProfile SelectedProfile
        {
            get => GetValue<AlarmMonitorProfile>(SelectedProfileProperty);
            // A change here is handled in OnPropertyChanged, which copies a non-null profile's ID
            // into Widget.SelectedProfileID when it differs; the widget change then reaches
            // OnSelectedProfileChanged through OnModelPropertyChanged.
            set => SetValue(SelectedProfileProperty, value);
        }

        /// <summary>
        /// Текущее видео
        /// </summary>
        [DisableDependencyCheck]
        private AlarmPanelViewModel AlarmVideoPanelViewModel
        {
            get => GetValue<AlarmPanelViewModel>(AlarmVideoPanelViewModelProperty);
            set => SetValue(AlarmVideoPanelViewModelProperty, value);
        }

        /// <summary>
        /// Редактор тревожного монитора
        /// </summary>
        [DisableDependencyCheck]
        public AlarmMonitorEditorViewModel AlarmMonitorEditorViewModel
        {
            get => GetValue<AlarmMonitorEditorViewModel>(AlarmMonitorEditorViewModelProperty);
            private set => SetValue(AlarmMonitorEditorViewModelProperty, value);
        }

        /// <summary>
        /// Профили тревожного монитора
        /// </summary>
        public ReadOnlyObservableCollection<AlarmMonitorProfile> Profiles { get; }

        private IViewModelFactory ViewModelFactory { get; }

        private IChannelsProvider ChannelsProvider { get; }

        public IChannelsPinsProvider PinsProvider { get; }

        private IAlarmMonitorProfilesService ProfilesService { get; }

        public override bool Focusable { get; } = true;
        public IScheduleOptions ScheduleOptions { get; }
        private AlarmMonitorEventsSubscriber AlarmMonitorEventsSubscriber { get; }
        private ISoundDescriptionManager SoundDescriptionManager { get; }
        private SoundPlayer SoundPlayer { get; }

        /// <summary>
        /// Every injected dependency except widget, which goes to the base class, is checked for
        /// null here. Profiles is a read-only wrapper over the service's own collection, so
        /// additions and removals there show through without copying.
        /// </summary>
        public AlarmMonitorWidgetViewModel([NotNull] AlarmMonitorWidget widget,
                                           [NotNull] IViewModelFactory viewModelFactory,
                                           [NotNull] IChannelsProvider channelsProvider,
                                           [NotNull] IChannelsPinsProvider pinsProvider,
                                           [NotNull] IAlarmMonitorProfilesService profilesService,
                                           [NotNull] IEventSource eventSource,
                                           IScheduleOptions scheduleOptions,
                                           ISoundDescriptionManager soundDescriptionManager,
                                           SoundPlayer soundPlayer)
            : base(widget)
        {
            // The event source is not stored; it only feeds the subscriber, so it gets its own
            // check.
            if (eventSource is null)
                throw new ArgumentNullException(nameof(eventSource));

            SoundDescriptionManager = soundDescriptionManager ?? throw new ArgumentNullException(nameof(soundDescriptionManager));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            ChannelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
            PinsProvider = pinsProvider ?? throw new ArgumentNullException(nameof(pinsProvider));
            ProfilesService = profilesService ?? throw new ArgumentNullException(nameof(profilesService));
            ScheduleOptions = scheduleOptions ?? throw new ArgumentNullException(nameof(scheduleOptions));
            SoundPlayer = soundPlayer ?? throw new ArgumentNullException(nameof(soundPlayer));

            _alarmMonitor = new AlarmMonitor.Models.AlarmMonitor(ChannelsProvider);

            AlarmMonitorEventsSubscriber = new AlarmMonitorEventsSubscriber(eventSource);
            // Attached here and detached in CloseAsync before the subscriber is disposed.
            AlarmMonitorEventsSubscriber.OnAlarmEvent += OnAlarmEvent;

            ProfilesService.Profiles.CollectionChanged += ProfilesOnCollectionChanged;

            Profiles = new ReadOnlyObservableCollection<AlarmMonitorProfile>(ProfilesService.Profiles);
        }

        /// <summary>
        /// Only removals change the selection; Add, Replace, Move and Reset leave SelectedProfile
        /// as it is, even if its profile is no longer listed.
        /// </summary>
        private void ProfilesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    break;
                case NotifyCollectionChangedAction.Remove:
                {
                    // Example: with profiles [A, B] and A selected, removing A leaves [B], so B
                    // becomes selected and its ID is written to the widget; removing the last
                    // profile selects null.
                    if (e.OldItems.Contains(SelectedProfile))
                        SelectedProfile = Profiles.Count < 1 ? null : Profiles.First();

                    break;
                }

                default:
                    return;
            }
        }

        /// <summary>
        /// The checks run in order: schedule, then realtime-video capability, then alarm
        /// registration, then the optional sound.
        /// </summary>
        private void OnAlarmEvent(AlarmMonitorDeviceSettings setting, MarkerEvent ev)
        {
            if (!IsAlarmProfileActive(setting))
                return;

            // A source that matches no channel still raises the alarm; only a known channel
            // without realtime video drops the event.
            var sourceChannel = ChannelsProvider.FindAnyChannel(ev.Source);

            if (sourceChannel != null && (!sourceChannel.CanRealtimeVideo))
                return;

            var retention = setting.AlarmRetentionSeconds;

            // A zero or negative setting falls back to ten seconds; for example,
            // AlarmRetentionSeconds of 0 gives a retention of 10 seconds.
            if (retention <= 0)
                retention = 10; 

            _alarmMonitor.Alarm(setting.OutputChannelMarker, ev, TimeSpan.FromSeconds(retention));

            // The sound is optional: when no description or sound is found, the handler ends after
            // the alarm has already been registered.
            var soundFile = SoundDescriptionManager.FindSoundDescription(setting.SoundName)?.Sound;

            if (soundFile == null)
                return;

            SoundPlayer.EnqueueToPlay(soundFile);
        }

        private bool IsAlarmProfileActive(AlarmMonitorDeviceSettings setting)
        {
            // Local time is compared with the time profiles of the schedule that the device
            // setting names.
            var now = DateTime.Now;

            return ScheduleOptions.FindSchedule(setting.ScheduleID).TimeProfiles
                                                                   .IsAnyOfProfilesActive(now);
        }

        protected override Task InitializeAsync()
        {
            // An unknown stored ID is replaced by the first profile's ID, or null when there are
            // none, and that change is picked up by OnModelPropertyChanged. A known ID stays
            // unchanged, so the profile is applied directly.
            if (ProfilesService.FindProfileByID(Widget.SelectedProfileID) is null)
            {
                Widget.SelectedProfileID =
                    ProfilesService.Profiles
                                   .FirstOrDefault()
                                   ?.ProfileID;
            }
            else
            {
                OnSelectedProfileChanged();
            }

            return base.InitializeAsync();
        }

        protected override Task CloseAsync()
        {
            AlarmMonitorEventsSubscriber.OnAlarmEvent -= OnAlarmEvent;

            // The order matters: handlers are detached first, then the subscriber, the grid token
            // and the panel are released.
            ProfilesService.Profiles.CollectionChanged -= ProfilesOnCollectionChanged;

            AlarmMonitorEventsSubscriber.Dispose();

            _gridNotifications?.Dispose();
            _gridNotifications = null;

            AlarmVideoPanelViewModel?.Destroy();
            AlarmVideoPanelViewModel = null;

            return base.CloseAsync();
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AlarmMonitorWidget.SelectedProfileID))
            {
                OnSelectedProfileChanged();
            }

            base.OnModelPropertyChanged(sender, e);
        }

        /// <summary>
        /// The three branches exclude each other; each property name triggers at most one reaction
        /// before the base call.
        /// </summary>
        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsInEditMode))
            {
                OnIsEditModeChanged();
            }
            else if (e.PropertyName == nameof(IsWindowActive) && AlarmVideoPanelViewModel != null)
            {
                AlarmVideoPanelViewModel.IsWindowActive = IsWindowActive;
            }
            else if (e.PropertyName == nameof(SelectedProfile) &&
                     SelectedProfile != null &&
                     SelectedProfile.ProfileID != Widget.SelectedProfileID)
            {
                Widget.SelectedProfileID = SelectedProfile.ProfileID;
            }

            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// The base suspends before the panel, and Unsuspend reverses that order.
        /// </summary>
        protected override void Suspend()
        {
            base.Suspend();

            AlarmVideoPanelViewModel?.Suspend();
        }

        protected override void Unsuspend()
        {
            AlarmVideoPanelViewModel?.Unsuspend();

            base.Unsuspend();
        }

        /// <summary>
        /// Entering edit mode drops the panel and creates an editor; leaving it drops the editor
        /// and rebuilds the panel from the currently stored profile ID. The old view model is
        /// destroyed only after CurrentViewModel points at its replacement.
        /// </summary>
        private void OnIsEditModeChanged()
        {
            ViewModelBase oldViewModel;

            if (IsInEditMode)
            {
                oldViewModel = AlarmVideoPanelViewModel;
                AlarmVideoPanelViewModel = null;

                CurrentViewModel = AlarmMonitorEditorViewModel =
                    ViewModelFactory.CreateViewModel<AlarmMonitorEditorViewModel>(Widget);
            }
            else
            {
                oldViewModel = AlarmMonitorEditorViewModel;
                AlarmMonitorEditorViewModel = null;

                RecreateAlarmVideoPanelViewModel();

                CurrentViewModel = AlarmVideoPanelViewModel;
            }

            oldViewModel?.Destroy();
        }

        private void OnSelectedProfileChanged()
        {
            // The profile is null when the ID is unknown or null, and the panel then falls back to
            // a 1×1 grid.
            var profile = ProfilesService.FindProfileByID(Widget.SelectedProfileID);

            SelectedProfile = profile;
            AlarmMonitorEventsSubscriber.SelectedProfile = profile;

            // In edit mode no panel is built here; OnIsEditModeChanged builds one on leaving edit
            // mode.
            if (!IsInEditMode)
            {
                var oldViewModel = AlarmVideoPanelViewModel;

                // The panel title includes UniqueIdentifier, so each widget instance gets its own
                // panel name.
                var panel = VideoPanelFactory.CreateEmptyPanel($"Тревожный вид {UniqueIdentifier}", profile?.CellGrid ?? new CellGrid(1, 1));

                AlarmVideoPanelViewModel = ViewModelFactory.CreateViewModel<AlarmPanelViewModel>(panel);

                AlarmVideoPanelViewModel.Init(_alarmMonitor, AlarmMonitorEventsSubscriber);
                AlarmVideoPanelViewModel.IsWindowActive = IsWindowActive;

                CurrentViewModel = AlarmVideoPanelViewModel;

                oldViewModel?.Destroy();
            }

            // The grid subscription is renewed even in edit mode, so rectangle changes made in the
            // editor are seen by GridOnPropertyChanged.
            _gridNotifications?.Dispose();
            _gridNotifications = null;

            var grid = profile?.CellGrid;

            if (grid is not null)
            {
                // The first lambda attaches GridOnPropertyChanged to the grid and the second
                // detaches it, pairing the subscription with the token's disposal.
                _gridNotifications = new Common.DisposableToken<CellGrid>(grid, 
                                                                   grid =>
                                                                   {
                                                                       grid.Instance.PropertyChanged +=
                                                                           GridOnPropertyChanged;
                                                                   },
                                                                   grid =>
                                                                   {
                                                                       grid.Instance.PropertyChanged -=
                                                                           GridOnPropertyChanged;
                                                                   });
            }
        }

        /// <summary>
        /// Only changes to the grid's Rectangles matter. The panel is rebuilt only when one exists,
        /// which is outside edit mode; in edit mode the rebuild waits until edit mode is left.
        /// </summary>
        private void GridOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CellGrid.Rectangles))
            {
                var oldViewModel = AlarmVideoPanelViewModel;

                if (oldViewModel is not null)
                {
                    AlarmVideoPanelViewModel = null;

                    RecreateAlarmVideoPanelViewModel();

                    CurrentViewModel = AlarmVideoPanelViewModel;

                    oldViewModel.Destroy();
                }
            }
        }

        /// <summary>
        /// The profile is looked up again from the widget's stored ID rather than from
        /// SelectedProfile. The callers set CurrentViewModel and destroy the previous panel
        /// themselves.
        /// </summary>
        private void RecreateAlarmVideoPanelViewModel()
        {
            var profile = ProfilesService.FindProfileByID(Widget.SelectedProfileID);

            var panel = VideoPanelFactory.CreateEmptyPanel($"Тревожный вид {UniqueIdentifier}", profile?.CellGrid ?? new CellGrid(1, 1));

            AlarmVideoPanelViewModel = ViewModelFactory.CreateViewModel<AlarmPanelViewModel>(panel);

            AlarmVideoPanelViewModel.Init(_alarmMonitor, AlarmMonitorEventsSubscriber);
            // The window-active flag is copied at creation; later changes reach the panel through
            // OnPropertyChanged.
            AlarmVideoPanelViewModel.IsWindowActive = IsWindowActive;
        }
    }
}
