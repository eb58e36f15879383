/*
 * Connects a playback player model to bindable view state. Player state is copied into Catel
 * properties, and user changes to selected time, speed, alarm mode and skip seconds are pushed
 * back to the player. Player notifications are applied through the dispatcher. Values written on
 * the player's behalf are set inside an ignore monitor so OnPropertyChanged does not send them
 * back as new commands. Timeline range changes rebuild the records observable through an
 * invocation filter. A records source change rebinds the calendar's day list, and the export panel
 * is created on demand with parameters restored from a cache.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Catel;
using Catel.Data;
using Catel.MVVM;
using Catel.Services;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.UICommon;
using TelreRex.UICommon.Collections;
using TelreRex.Export;
using TimeRange = TelreRex.Enterprise.Domain.Shared.TimeRange;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// IDiagnosticTarget is satisfied by handing Watch to a DiagnosticTargetImplementation, whose
    /// error lists are written into DiagnosticMessages.
    /// </summary>
    public class PlayerControlsViewModel : ViewModelBase, IDiagnosticTarget
    {
        /// <summary>
        /// The default is a stub instance rather than null, but CloseAsync assigns null, so every
        /// reader of RecordsSource checks for null.
        /// </summary>
        public static readonly PropertyData RecordsSourceProperty =
            RegisterProperty<PlayerControlsViewModel, IRecordsSource>(x => x.RecordsSource, RecordsSourceStub.Instance);

        /// <summary>
        /// The visible timeline window. Every change reaches _updateRecordsAction, which rebuilds
        /// TimelineRecords for the new span.
        /// </summary>
        public static readonly PropertyData TimelineRangeProperty = RegisterProperty<PlayerControlsViewModel,
            (DateTime Start, DateTime End)>(x => x.TimelineRange);

        public static readonly PropertyData TimelinePositionProperty =
            RegisterProperty<PlayerControlsViewModel, DateTime?>(x => x.TimelinePosition);

        public static readonly PropertyData SelectedDateTimeProperty =
            RegisterProperty<PlayerControlsViewModel, DateTime?>(x => x.SelectedDateTime);

        public static readonly PropertyData CalendarValidDaysProperty =
            RegisterProperty<PlayerControlsViewModel, IReadOnlyList<DateTime>>(x => x.CalendarValidDays);

        public static readonly PropertyData SpeedProperty =
            RegisterProperty<PlayerControlsViewModel, PlayerSpeed>(x => x.Speed);

        /// <summary>
        /// The registered property name comes from the lambda, so OnPropertyChanged matches this
        /// data by nameof(SkipSeconds), not by the field name.
        /// </summary>
        public static readonly PropertyData SkipFramesProperty = RegisterProperty<PlayerControlsViewModel, int>(x =>
            x.SkipSeconds);

        public static readonly PropertyData IsSkipFramesModeProperty = RegisterProperty<PlayerControlsViewModel, bool>(
            x => x.IsSkipSecondsMode);

        public static readonly PropertyData IsForwardDirectionProperty =
            RegisterProperty<PlayerControlsViewModel, bool>(x => x.IsForwardDirection);

        public static readonly PropertyData IsPlayingProperty =
            RegisterProperty<PlayerControlsViewModel, bool>(x => x.IsPlaying);

        /// <summary>
        /// Defaults to an empty array, so bindings see an empty list rather than null before the
        /// first diagnostic report.
        /// </summary>
        public static readonly PropertyData DiagnosticMessageProperty =
            RegisterProperty<PlayerControlsViewModel, IReadOnlyList<IErrorDescriptor>>(x => x.DiagnosticMessages,
                Array.Empty<IErrorDescriptor>());

        public static readonly PropertyData IsSpeedSettingsOpenedProperty = RegisterProperty<PlayerControlsViewModel, bool>(x => x.IsSpeedSettingsOpened);

        public static readonly PropertyData IsAlarmPlayingProperty = RegisterProperty<PlayerControlsViewModel, bool>(x => x.IsAlarmPlaying);

        public static readonly PropertyData CanPlayOnlyAlarmProperty =
            RegisterProperty<PlayerControlsViewModel, bool>(x => x.CanPlayOnlyAlarm);

        public static readonly PropertyData ExportViewModelProperty =
            RegisterProperty<PlayerControlsViewModel, ExportVideoCellsViewModel?>(x => x.ExportViewModel);

        public static readonly PropertyData ExportPanelIsOpenProperty =
            RegisterProperty<PlayerControlsViewModel, bool>(x => x.ExportPanelIsOpen);

        /// <summary>
        /// Never holds true for long: RaiseSpeedChanged sets it and resets it straight away to
        /// produce a change pulse.
        /// </summary>
        public static readonly PropertyData SpeedChangedAccrossHotKeysProperty =
            RegisterProperty<PlayerControlsViewModel, bool>(x => x.SpeedChangedAccrossHotKeys);

        public static readonly PropertyData TimelineRecordsProperty =
            RegisterProperty<PlayerControlsViewModel, IStorageRecords>(x => x.TimelineRecords);

        private readonly IPlayerModel _player;
        private readonly IDispatcherService _dispatcherService;
        private readonly IViewModelFactory _viewModelFactory;
        private readonly ISecurityService _securityService;
        private readonly DiagnosticTargetImplementation _diagnosticTarget;
        /// <summary>
        /// Backing field for DisplayPosition, the single place that feeds both SelectedDateTime and
        /// TimelinePosition.
        /// </summary>
        private DateTime? _displayPosition;

        /// <summary>
        /// Wraps UpdateTimelineInterval and is invoked on every TimelineRange change.
        /// </summary>
        private readonly ActionInvocationFilter _updateRecordsAction;

        public IRecordsSource RecordsSource
        {
            get => GetValue<IRecordsSource>(RecordsSourceProperty);
            protected set => SetValue(RecordsSourceProperty, value, true);
        }

        public IStorageRecords? TimelineRecords
        {
            get => GetValue<IStorageRecords?>(TimelineRecordsProperty);
            private set => SetValue(TimelineRecordsProperty, value, true);
        }

        public (DateTime Start, DateTime End) TimelineRange
        {
            get => GetValue<(DateTime Start, DateTime End)>(TimelineRangeProperty);
            set => SetValue(TimelineRangeProperty, value, true);
        }

        public DateTime? TimelinePosition
        {
            get => GetValue<DateTime?>(TimelinePositionProperty);
            private set => SetValue(TimelinePositionProperty, value, true);
        }

        public DateTime? SelectedDateTime
        {
            get => GetValue<DateTime?>(SelectedDateTimeProperty);
            set => SetValue(SelectedDateTimeProperty, value, true);
        }

        public IReadOnlyList<DateTime>? CalendarValidDays
        {
            get => GetValue<IReadOnlyList<DateTime>?>(CalendarValidDaysProperty);
            private set => SetValue(CalendarValidDaysProperty, value, true);
        }

        public PlayerSpeed Speed
        {
            get => GetValue<PlayerSpeed>(SpeedProperty);
            set => SetValue(SpeedProperty, value, true);
        }

        /// <summary>
        /// On the player side, -1 means skip mode is off. The constructor and
        /// PlayerOnPropertyChanged both derive IsSkipSecondsMode from that value.
        /// </summary>
        public int SkipSeconds
        {
            get => GetValue<int>(SkipFramesProperty);
            set => SetValue(SkipFramesProperty, value, true);
        }

        public bool IsSkipSecondsMode
        {
            get => GetValue<bool>(IsSkipFramesModeProperty);
            set => SetValue(IsSkipFramesModeProperty, value, true);
        }

        public bool IsForwardDirection
        {
            get => GetValue<bool>(IsForwardDirectionProperty);
            private set => SetValue(IsForwardDirectionProperty, value, true);
        }

        public bool IsPlaying
        {
            get => GetValue<bool>(IsPlayingProperty);
            private set => SetValue(IsPlayingProperty, value, true);
        }

        public IReadOnlyList<IErrorDescriptor> DiagnosticMessages
        {
            get => GetValue<IReadOnlyList<IErrorDescriptor>>(DiagnosticMessageProperty);
            private set => SetValue(DiagnosticMessageProperty, value, true);
        }

        public bool IsAlarmPlaying
        {
            get => GetValue<bool>(IsAlarmPlayingProperty);
            set => SetValue(IsAlarmPlayingProperty, value, true);
        }

        public bool CanPlayOnlyAlarm
        {
            get => GetValue<bool>(CanPlayOnlyAlarmProperty);
            set => SetValue(CanPlayOnlyAlarmProperty, value, true);
        }

        public ExportVideoCellsViewModel? ExportViewModel
        {
            get => GetValue<ExportVideoCellsViewModel?>(ExportViewModelProperty);
            private set => SetValue(ExportViewModelProperty, value, true);
        }

        public bool ExportPanelIsOpen
        {
            get => GetValue<bool>(ExportPanelIsOpenProperty);
            set => SetValue(ExportPanelIsOpenProperty, value, true);
        }

        public bool SpeedChangedAccrossHotKeys
        {
            get => GetValue<bool>(SpeedChangedAccrossHotKeysProperty);
            set => SetValue(SpeedChangedAccrossHotKeysProperty, value, true);
        }

        /// <summary>
        /// Read live from the security service each time. Bindings re-read it when the export
        /// command tag raises CanExecuteChanged.
        /// </summary>
        public bool CanExport => _securityService.CanExportVideo;

        public Command PlayBackCommand { get; }

        public Command PlayCommand { get; }

        public Command PauseCommand { get; }

        public Command FrameBackwardCommand { get; }

        public Command FrameForwardCommand { get; }

        public Command<DateTime> PositionChangedCommand { get; }

        /// <summary>
        /// The position shown to the user. Setting an equal value returns early, so repeated player
        /// reports of the same second cause no work.
        /// </summary>
        private DateTime? DisplayPosition
        {
            get => _displayPosition;
            set
            {
                if (_displayPosition == value)
                    return;

                _displayPosition = value;

                // A SelectedDateTime change normally pauses the player and seeks it. The monitor
                // suppresses that here, so a position the player reported is not sent back to it
                // as a rewind.
                using (CreateIgnorePropertyChangedMonitor())
                {
                    SelectedDateTime = value;
                    TimelinePosition = value;
                }

                // A null position leaves the timeline window where it is.
                if (value.HasValue)
                {
                    EnsurePositionIsVisible(value.Value);
                }
            }
        }
        
        /// <summary>
        /// Holds the last export start, end and audio choice. CloseExportPanel saves them and
        /// SetExportPanelParameters reads them back.
        /// </summary>
        private ExportParametersCache ExportParametersCache { get; } = new(TimeSpan.FromMinutes(6));

        /// <summary>
        /// UpdateTimelineInterval runs both from the filter on the default task scheduler and
        /// directly on RecordsSource changes, so this lock keeps the swap-and-dispose of
        /// TimelineRecords from interleaving.
        /// </summary>
        private readonly object _updateTimelineIntervalSyncRoot = new();

        public PlayerControlsViewModel(IPlayerModel player, IServerProvider serverProvider,
            IDispatcherService dispatcherService, IViewModelFactory viewModelFactory, ISecurityService securityService)
        {
            _player = player ?? throw new ArgumentNullException(nameof(player));
            _dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
            _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            _securityService = securityService ?? throw new ArgumentNullException(nameof(securityService));
            _diagnosticTarget = new DiagnosticTargetImplementation(errors => DiagnosticMessages = errors);

            PlayBackCommand = new Command(PlayBack);
            PlayCommand = new Command(Play);
            PauseCommand = new Command(Pause);
            FrameBackwardCommand = new Command(FrameBackward);
            FrameForwardCommand = new Command(FrameForward);
            PositionChangedCommand = new Command<DateTime>(Rewind);

            // Initial state is copied from the player before subscribing to its PropertyChanged.
            IsPlaying = player.IsPlaying;
            IsForwardDirection = player.IsForwardDirection;

            // A value of -1 means skip mode is off. The monitor stops OnPropertyChanged from
            // calling SetSkipSeconds on the player with the values just read from it.
            if (player.SkipSeconds != -1)
            {
                using (CreateIgnorePropertyChangedMonitor())
                {
                    SkipSeconds = player.SkipSeconds;
                    IsSkipSecondsMode = true;
                }
            }

            // Range changes invoke this filter instead of calling UpdateTimelineInterval directly.
            // It is built with a 250 ms span and the default task scheduler.
            _updateRecordsAction = new ActionInvocationFilter(UpdateTimelineInterval, TimeSpan.FromMilliseconds(250), TaskScheduler.Default);
            
            var now = DateTime.Now;
            // For example, at 12:00 the window starts as 08:00–13:00. This assignment already goes
            // through _updateRecordsAction.
            TimelineRange = (now.AddHours(-4), now.AddHours(1));

            // This assignment runs the RecordsSource branch of OnPropertyChanged: the records are
            // rebuilt immediately, the calendar is bound and a day snapshot is taken.
            RecordsSource = player.RecordsSource;
            _player.PropertyChanged += PlayerOnPropertyChanged;
            // Not inside a monitor, so OnPropertyChanged calls _player.SetSpeed with the matched
            // speed's value.
            Speed = PlayerSpeed.Find(player.Speed);
            
            // DateTime.MinValue is the player's value for "no position". Here it leaves
            // DisplayPosition null.
            if (_player.Position != DateTime.MinValue)
                DisplayPosition = _player.Position;
            
            // The tag's event is static, so CloseAsync must detach this handler or the instance
            // stays referenced.
            SecurityCommandsTags.ExportVideoCommandTag.CanExecuteChanged += ExportCommandTag_CanExecuteChanged;
            RaisePropertyChanged(nameof(CanExport));
        }
        
        private void ExportCommandTag_CanExecuteChanged(object? sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(CanExport));
        }

        /// <summary>
        /// A new panel view model is created on each call and is then filled with the current
        /// calendar days and cached parameters.
        /// </summary>
        public void InitializeExportPanel()
        {
            ExportViewModel = _viewModelFactory.CreateViewModel<ExportVideoCellsViewModel>();
            ExportViewModel.Close += ExportViewModelClose;
            
            SetExportPanelParameters();
        }

        private void SetExportPanelParameters()
        {
            if (ExportViewModel == null)
                return;

            ExportViewModel.SetCalendarValidDays(CalendarValidDays);

            // Without a timeline position, the lookup key is ten minutes before now. The cache
            // decides which start, end and audio values come back.
            var startDate = TimelinePosition ?? DateTime.Now.AddMinutes(-10);
          
            (DateTime startTime, DateTime endTime, bool exportAudio) = ExportParametersCache.GetOrDefault(startDate);

            ExportViewModel.SetExportParams(startTime, endTime, exportAudio);
        }

        private void ExportViewModelClose(object? sender, EventArgs e)
        {
            ExportPanelIsOpen = false;
        }

        public void UpdateExportPanel(IReadOnlyList<IServerChannel> channels)
        {
            ExportViewModel?.SetChannels(channels);
        }

        /// <summary>
        /// The panel's current values are saved before the panel is destroyed, so the next
        /// InitializeExportPanel restores them.
        /// </summary>
        private void CloseExportPanel()
        {
            if (ExportViewModel != null)
            {
                ExportParametersCache.Save(ExportViewModel.StartTime, ExportViewModel.EndTime,
                    ExportViewModel.ExportAudio);

                ExportViewModel.Close -= ExportViewModelClose;

                ExportViewModel.Destroy();
                ExportViewModel = null;
            }
        }

        /// <summary>
        /// Detaches from the player first. Setting RecordsSource to null then unbinds the calendar
        /// and clears the position. The diagnostic source and the static tag handler are released
        /// after that.
        /// </summary>
        protected override Task CloseAsync()
        {
            _player.PropertyChanged -= PlayerOnPropertyChanged;
            RecordsSource = null;
            _diagnosticTarget.ClearErrorsSource();
            SecurityCommandsTags.ExportVideoCommandTag.CanExecuteChanged -= ExportCommandTag_CanExecuteChanged;
            return base.CloseAsync();
        }

        /// <summary>
        /// DisplayPosition is copied first, but TimelineRange is assigned after it, so any
        /// recentring done by EnsurePositionIsVisible is replaced by the source's window. Speed is
        /// not inside a monitor, so it is pushed to this player.
        /// </summary>
        public void CopyState(PlayerControlsViewModel source)
        {
            DisplayPosition = source.DisplayPosition;
            TimelineRange = source.TimelineRange;
            Speed = source.Speed;
            CalendarValidDays = source.CalendarValidDays;
        }

        /// <summary>
        /// A counter rather than a flag, so nested monitors keep suppression on until the outermost
        /// one is disposed.
        /// </summary>
        private bool IgnorePropertyChanged => _ignorePropertyChangedCounter > 0;
        private int _ignorePropertyChangedCounter;

        public bool IsSpeedSettingsOpened
        {
            get => GetValue<bool>(IsSpeedSettingsOpenedProperty);
            set => SetValue(IsSpeedSettingsOpenedProperty, value, true);
        }

        /// <summary>
        /// The DisposableToken increments on creation and decrements on disposal, so suppression
        /// lasts for the using block.
        /// </summary>
        private IDisposable CreateIgnorePropertyChangedMonitor()
        {
            return new DisposableToken(this,
                _ => Interlocked.Increment(ref _ignorePropertyChangedCounter),
                _ => Interlocked.Decrement(ref _ignorePropertyChangedCounter));
        }

        /// <summary>
        /// Sends property changes to the player or to local refreshes. Branches that check
        /// IgnorePropertyChanged skip echoing values that came from the player.
        /// </summary>
        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.PropertyName == nameof(SelectedDateTime))
            {
                if (IgnorePropertyChanged)
                    return;

                // Only a change from one value to another pauses. For example, null→10:00 just
                // rewinds, while 10:00→10:05 pauses and then rewinds.
                if (e.OldValue != null && e.NewValue != null)
                    Pause();

                if (SelectedDateTime is { } position)
                    Rewind(position);
            }
            else if (e.PropertyName == nameof(Speed))
            {
                if (IgnorePropertyChanged)
                    return;

                _player.SetSpeed(Speed.Value);
            }
            else if (e.PropertyName == nameof(IsAlarmPlaying))
            {
                if (IgnorePropertyChanged)
                    return;

                _player.SetAlarmPlaying(IsAlarmPlaying);
            }
            else if (e.PropertyName == nameof(RecordsSource))
            {
                // The records are rebuilt directly here rather than through the filter. The Days
                // subscription then moves from the old source to the new one, and the calendar is
                // re-read.
                UpdateTimelineInterval();
                BindCalendar(e.OldValue as IRecordsSource, RecordsSource);
                UpdateCalendar();

                // When there is no source, the position is cleared, which also clears
                // SelectedDateTime and TimelinePosition.
                if (RecordsSource == null)
                {
                    DisplayPosition = null;
                }
            }
            else if (e.PropertyName == nameof(TimelineRange))
            {
                // Going through the filter keeps rapid range changes, such as a drag, from
                // rebuilding the observable each time.
                _updateRecordsAction.Invoke();
            }
            else if (e.PropertyName == nameof(SkipSeconds))
            {
                if (IgnorePropertyChanged)
                    return;

                _player.SetSkipSeconds(SkipSeconds);
            }
            else if (e.PropertyName == nameof(IsSkipSecondsMode))
            {
                if (IgnorePropertyChanged)
                    return;

                // Turning the mode on sends 0 and turning it off sends -1. The player's resulting
                // SkipSeconds change comes back through PlayerOnPropertyChanged inside a monitor.
                _player.SetSkipSeconds(IsSkipSecondsMode ? 0 : -1);
            }
            else if (e.PropertyName == nameof(ExportPanelIsOpen) && !ExportPanelIsOpen)
            {
                CloseExportPanel();
            }
            else if(e.PropertyName == nameof(CalendarValidDays))
            {
                // Keeps an open export panel's valid days and parameters in step with the
                // calendar.
                SetExportPanelParameters();
            }
        }

        /// <summary>
        /// Player notifications may come from any thread, so each one is applied through the
        /// dispatcher before view properties are touched.
        /// </summary>
        private void PlayerOnPropertyChanged(object? sender, PropertyChangedEventArgs args)
        {
            _dispatcherService.BeginInvokeIfRequired(() =>
            {
                if (args.PropertyName == nameof(_player.Speed))
                {
                    using (CreateIgnorePropertyChangedMonitor())
                    {
                        Speed = PlayerSpeed.Find(_player.Speed);
                    }
                }
                else if (args.PropertyName == nameof(IPlayerModel.Position))
                {
                    // Rounding to seconds lets updates within the same rounded second compare
                    // equal, so DisplayPosition returns early for them.
                    if (_player.Position != DateTime.MinValue)
                        DisplayPosition = _player.Position.RoundToSeconds();
                    else
                        DisplayPosition = null;
                }
                else if (args.PropertyName == nameof(IPlayerModel.RecordsSource))
                {
                    RecordsSource = _player.RecordsSource;
                }
                else if (args.PropertyName == nameof(IPlayerModel.IsForwardDirection))
                {
                    IsForwardDirection = _player.IsForwardDirection;
                }
                else if (args.PropertyName == nameof(IPlayerModel.IsPlaying))
                {
                    IsPlaying = _player.IsPlaying;
                }
                else if (args.PropertyName == nameof(IPlayerModel.CanAlarmPlay))
                {
                    // Not inside a monitor, so if this changes the value, OnPropertyChanged sends
                    // SetAlarmPlaying(false) to the player.
                    IsAlarmPlaying = false;
                    CanPlayOnlyAlarm = _player.CanAlarmPlay;
                }
                else if (args.PropertyName == nameof(IPlayerModel.SkipSeconds))
                {
                    // Both values come from the player, so neither is echoed back.
                    using (CreateIgnorePropertyChangedMonitor())
                    {
                        SkipSeconds = _player.SkipSeconds;
                        IsSkipSecondsMode = _player.SkipSeconds != -1;
                    }
                }
            });
        }

        /// <summary>
        /// Works as a toggle: pauses if already playing forward, otherwise starts forward playback,
        /// including when the direction was backward.
        /// </summary>
        public void PlayForward()
        {
            if (IsForwardDirection && IsPlaying)
                Pause();
            else
                Play();
        }

        /// <summary>
        /// Mirror of PlayForward for backward playback.
        /// </summary>
        public void PlayBackward()
        {
            if (!IsForwardDirection && IsPlaying)
                Pause();
            else
                PlayBack();
        }

        /// <summary>
        /// Steps to the next entry in PlayerSpeed.All and does nothing at the last one. If Speed is
        /// not in the list, IndexOf gives -1 and the first speed is chosen. Speed itself is updated
        /// later from the player's notification.
        /// </summary>
        public void NextSpeed()
        {
            var allValues = PlayerSpeed.All.ToList();

            int index = allValues.IndexOf(Speed) + 1;
            if (index >= allValues.Count)
                return;

            RaiseSpeedChanged();
            
            using var ignoreSpeedChangeMonitor = CreateIgnorePropertyChangedMonitor();

            _player.SetSpeed(allValues[index].Value);
        }

        public void PreviousSpeed()
        {
            var allValues = PlayerSpeed.All.ToList();

            // Does nothing at the first entry. An unknown Speed gives -2 here and also returns.
            int index = allValues.IndexOf(Speed) - 1;
            if (index < 0)
                return;
            
            RaiseSpeedChanged();
            
            using var ignoreSpeedChangeMonitor = CreateIgnorePropertyChangedMonitor();

            _player.SetSpeed(allValues[index].Value);
        }
        
        /// <summary>
        /// Setting true and then false produces two change notifications, so a binding can react to
        /// the moment of the hotkey change.
        /// </summary>
        private void RaiseSpeedChanged()
        {
            SpeedChangedAccrossHotKeys = true;
            SpeedChangedAccrossHotKeys = false;
        }

        /// <summary>
        /// Moves the Days handler to the new source, so only the current source's day changes reach
        /// UpdateCalendar.
        /// </summary>
        private void BindCalendar(IRecordsSource? oldRecordsSource, IRecordsSource? newRecordsSource)
        {
            if (oldRecordsSource != null)
            {
                oldRecordsSource.Days.CollectionChanged -= OnDaysChanged;
            }

            if (newRecordsSource != null)
            {
                newRecordsSource.Days.CollectionChanged += OnDaysChanged;
            }
        }

        private void OnDaysChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            _dispatcherService.BeginInvokeIfRequired(UpdateCalendar);
        }

        /// <summary>
        /// With no source it returns and keeps the previous day list. Otherwise it stores a sorted
        /// snapshot, which raises the CalendarValidDays change.
        /// </summary>
        public void UpdateCalendar()
        {
            IRecordsSource? recordsSource = RecordsSource;
            if (recordsSource == null)
                return;

            IReadOnlyList<DateTime> days = recordsSource.Days.GetSnapshot();
            this.CalendarValidDays = days.OrderBy(day => day).ToArray();
        }

        /// <summary>
        /// Recentres the window on a position outside it while keeping its width. For example, with
        /// 08:00–13:00 (5 h) and position 15:00, the half width is 2.5 h, giving 12:30–17:30. If
        /// the position cannot be moved by the half width, the window becomes half width on one
        /// side of it.
        /// </summary>
        private void EnsurePositionIsVisible(DateTime position)
        {
            var (start, end) = TimelineRange;
            if (position < start || position > end)
            {
                var range = TimelineRange.End - TimelineRange.Start;
                var halfRange = TimeSpan.FromTicks(range.Ticks / 2);
                if (!position.TrySubtract(halfRange, out var newStart))
                {
                    TimelineRange = (position, position + halfRange);
                    return;
                }

                if (!position.TryAdd(halfRange, out var newEnd))
                {
                    TimelineRange = (position - halfRange, position);
                    return;
                }

                TimelineRange = (newStart, newEnd);
            }
        }

        /// <summary>
        /// The new observable is stored before the old one is disposed, so TimelineRecords never
        /// refers to a disposed object. With no source it becomes null and the old one is still
        /// disposed.
        /// </summary>
        private void UpdateTimelineInterval()
        {
            lock (_updateTimelineIntervalSyncRoot)
            {
                var oldRecords = TimelineRecords;

                TimelineRecords = RecordsSource?.GetRecordsObservable(new TimeRange(
                    TimelineRange.Start,
                    TimelineRange.End));

                oldRecords?.Dispose();
            }
        }

        private void Pause()
        {
            _player?.Pause();
        }

        /// <summary>
        /// Pause, Rewind and the frame and play wrappers only command the player. The resulting
        /// state comes back through PlayerOnPropertyChanged.
        /// </summary>
        private void Rewind(DateTime position)
        {
            _player.RewindToPosition(position);
        }

        private void FrameBackward()
        {
            _player.FrameBackward();
        }

        private void FrameForward()
        {
            _player.FrameForward();
        }

        private void Play()
        {
            _player.Play();
        }

        private void PlayBack()
        {
            _player.PlayBackward();
        }

        /// <summary>
        /// Returns the diagnostic target's disposable. Its reported errors appear in
        /// DiagnosticMessages.
        /// </summary>
        public IDisposable Watch(IDiagnostic diagnostic)
        {
            return _diagnosticTarget.Watch(diagnostic);
        }
    }
}
