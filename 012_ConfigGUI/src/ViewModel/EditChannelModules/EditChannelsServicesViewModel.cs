/*
 * Edits a channel's parking and repeated-passage post-processing settings through bindable
 * properties. OnParameterInitialized unpacks the (channel, save provider) tuple and reads the
 * server API version to decide which features are offered. It then builds the parking-group
 * client, starts loading the groups without waiting, and copies any existing settings into the
 * properties. After that, OnPropertyChanged writes each property change straight back into the
 * channel's PostProcessingSettings, so the channel object is edited in place.
 * InitializeParkingCommand switches parking on or off, creating the parking settings first if they
 * are absent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ConfigGUI.Model.Data;
using ConfigGUI.ViewModel.Base;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules
{
    public class EditChannelsServicesViewModel : HttpServiceViewModel<View.EditChannelModules.EditChannelsServices, Model.Data.DataModel>
    {
        /// <summary>
        /// OnPropertyChanged dereferences this in almost every case, so property setters rely on
        /// OnParameterInitialized having assigned it first.
        /// </summary>
        private AnalyticsChannel _channel;
        private ISaveSettingsProvider _saveSettingsProvider;
        private bool _isParkingEnabled;
        private bool _isRepeatedPassageEnabled;
        private int _repeatedPassageCount;
        private TimeSpan _repeatedPassageInterval;
        private MovingDirection _selectedEnterDirection;
        private MovingDirection _selectedExitDirection;
        private IReadOnlyList<ParkingGroup> _parkingGroups;
        private ParkingGroup _selectedParking;
        private bool _useRelatedDirections;

        /// <summary>
        /// Built in OnParameterInitialized from the active server's URI; RequestParkingGroupsAsync
        /// reads the group list through it.
        /// </summary>
        private IParkingGroupManipulation ParkingGroupManipulation { get; set; }

        public bool IsParkingEnabled
        {
            get => _isParkingEnabled;
            set => RaisePropertyChanged(ref _isParkingEnabled, value);
        }

        public bool IsRepeatedPassageEnabled
        {
            get => _isRepeatedPassageEnabled;
            set => RaisePropertyChanged(ref _isRepeatedPassageEnabled, value);
        }

        public int RepeatedPassageCount
        {
            get => _repeatedPassageCount;
            set => RaisePropertyChanged(ref _repeatedPassageCount, value);
        }

        public TimeSpan RepeatedPassageInterval
        {
            get => _repeatedPassageInterval;
            set => RaisePropertyChanged(ref _repeatedPassageInterval, value);
        }

        public MovingDirection SelectedEnterDirection
        {
            get => _selectedEnterDirection;
            set => RaisePropertyChanged(ref _selectedEnterDirection, value);
        }

        public MovingDirection SelectedExitDirection
        {
            get => _selectedExitDirection;
            set => RaisePropertyChanged(ref _selectedExitDirection, value);
        }

        public IReadOnlyList<ParkingGroup> ParkingGroups
        {
            get => _parkingGroups;
            private set => RaisePropertyChanged(ref _parkingGroups, value);
        }

        /// <summary>
        /// Stays null until RequestParkingGroupsAsync completes; from then on that method sets
        /// DefaultParkingGroup whenever no stored group matches.
        /// </summary>
        [NotNull]
        public ParkingGroup SelectedParking
        {
            get => _selectedParking;
            set => RaisePropertyChanged(ref _selectedParking, value);
        }

        public bool UseRelatedDirections
        {
            get => _useRelatedDirections;
            set => RaisePropertyChanged(ref _useRelatedDirections, value);
        }

        public ICommand InitializeParkingCommand { get; }
        /// <summary>
        /// One shared instance that OnPropertyChanged compares with == to mean "no specific group",
        /// which it stores as a null ParkingID.
        /// </summary>
        private static ParkingGroup DefaultParkingGroup { get; } = new DefaultParkingGroup();

        /// <summary>
        /// Starts with three options in each instance; OnParameterInitialized appends six more when
        /// the newer directions are supported, giving nine.
        /// </summary>
        public ObservableCollection<MovingDirection> AvailableDirections { get; } = new ObservableCollection<MovingDirection>
        {
            MovingDirection.Unknown,
            MovingDirection.Right,
            MovingDirection.Left
        };

        /// <summary>
        /// Means no direction was chosen; CreateEntrance turns it into a null entrance.
        /// </summary>
        private static MovingDirection Undefined { get; } = MovingDirection.Unknown;

        public EditChannelsServicesViewModel(
            AnalyticServiceHttp httpService) : base(httpService)
        {
            InitializeParkingCommand = new RelayCommand(InitializeParking);
        }

        /// <summary>
        /// Set from the API version; it gates whether UseRelatedDirections is written back into the
        /// settings.
        /// </summary>
        public bool CanUseRelatedDirection { get; private set; }

        /// <summary>
        /// True only if the server version supports the newer directions and the channel has a
        /// VehiclesParking detector.
        /// </summary>
        private bool CanUseNewDirections { get; set; }

        protected override void OnParameterInitialized()
        {
            (AnalyticsChannel channel, ISaveSettingsProvider settingsProvider) = ((AnalyticsChannel, ISaveSettingsProvider))Parameter;
            _channel = channel;
            _saveSettingsProvider = settingsProvider;

            // On a null or malformed version string the parse fails and apiVersion is left null,
            // and that null is what both ServerFeatures checks receive.
            Version.TryParse(Model.Data.ActiveServer.Data.ServerInfo.ApiVersion ?? string.Empty, out Version apiVersion);

            CanUseRelatedDirection = ServerFeatures.IsUseRelatedDirectionSupported(apiVersion);
            var detectors = _channel.Analytics.Detectors.Select(x => x.Key).ToArray();
            CanUseNewDirections = ServerFeatures.IsNewDirectionsSupported(apiVersion)
                && detectors.Any(x => x == AnalyticsDetectorType.VehiclesParking);

            if (CanUseNewDirections)
            {
                AvailableDirections.Add(MovingDirection.ClockWise);
                AvailableDirections.Add(MovingDirection.Counterclockwise);
                AvailableDirections.Add(MovingDirection.Toward);
                AvailableDirections.Add(MovingDirection.Up);
                AvailableDirections.Add(MovingDirection.Down);
                AvailableDirections.Add(MovingDirection.Backward);
            }

            base.OnParameterInitialized();
            
            var uri = GetServerUri(Model.Data.ActiveServer.Data);
            ParkingGroupManipulation = new ParkingGroupManipulation(_httpService, uri);

            ParkingSettings parking = _channel.PostProcessingSettings.Parking;
            // The task is not awaited, because GetAwaiter() does not block. Initialization goes on
            // while the groups load, and ParkingGroups and SelectedParking are set later, when the
            // request completes on the captured context.
            RequestParkingGroupsAsync(parking, CancellationToken.None).GetAwaiter();

            // Without stored parking settings the parking properties keep their defaults until
            // InitializeParking creates the settings.
            if (parking is not null)
                SetParkingProperties(parking);

            RepeatedPassageSettings repeatedPassage = _channel.PostProcessingSettings.RepeatedPassage;
            if (repeatedPassage is not null)
                SetRepeatedPassageProperties(repeatedPassage);
            else
                RepeatedPassageCount = 2;
        }

        /// <summary>
        /// Each assignment can re-enter OnPropertyChanged, which copies the same value back into
        /// the record with a with-expression.
        /// </summary>
        private void SetRepeatedPassageProperties(RepeatedPassageSettings settings)
        {
            IsRepeatedPassageEnabled = settings.IsEnabled;
            RepeatedPassageCount = settings.Count;
            RepeatedPassageInterval = settings.Interval;
        }

        /// <summary>
        /// Central write-back: each case maps one changed property onto the channel's settings,
        /// creating or replacing objects where needed.
        /// </summary>
        protected override void OnPropertyChanged(string? propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(SelectedEnterDirection):
                
                    // When both directions are set and equal, the other side is switched to the
                    // inverse. Example: enter Left with exit Left sets exit to Right. That
                    // re-enters this method for SelectedExitDirection, and because the two now
                    // differ, nothing further changes.
                    if (SelectedEnterDirection != Undefined && SelectedExitDirection != Undefined)
                    {
                        if (SelectedEnterDirection == SelectedExitDirection)
                        {
                            MovingDirection direction = InverseDirection(SelectedEnterDirection);
                            if (SelectedExitDirection != direction)
                                SelectedExitDirection = direction;
                        }
                    }
                    // Undefined writes a null Enter, which clears the entrance.
                    if (_channel.PostProcessingSettings.Parking is not null)
                        _channel.PostProcessingSettings.Parking.Enter = CreateEntrance(SelectedEnterDirection); 
                    break;
                case nameof(SelectedExitDirection):

                    if (SelectedEnterDirection != Undefined && SelectedExitDirection != Undefined)
                    {
                        if (SelectedEnterDirection == SelectedExitDirection)
                        {
                            MovingDirection direction = InverseDirection(SelectedExitDirection);
                            if (SelectedEnterDirection != direction)
                                SelectedEnterDirection = direction;
                        }
                    }
                    if (_channel.PostProcessingSettings.Parking is not null)
                        _channel.PostProcessingSettings.Parking.Exit = CreateEntrance(SelectedExitDirection); 
                    break;
                case nameof(UseRelatedDirections):
                    // On servers without related-direction support the flag changes only in the
                    // view model, never in the settings.
                    if (CanUseRelatedDirection && _channel.PostProcessingSettings.Parking is not null)
                        _channel.PostProcessingSettings.Parking.UseRelatedDirections = UseRelatedDirections; 
                    break;
                case nameof(IsRepeatedPassageEnabled):
                    _channel.PostProcessingSettings.RepeatedPassage ??= new RepeatedPassageSettings(false, 0, TimeSpan.Zero);
                    _channel.PostProcessingSettings.RepeatedPassage = _channel.PostProcessingSettings.RepeatedPassage with { IsEnabled = IsRepeatedPassageEnabled };
                    SetRepeatedPassageProperties(_channel.PostProcessingSettings.RepeatedPassage);
                    break;
                case nameof(RepeatedPassageCount):
                    // Returning here has the same effect as break, since nothing follows the
                    // switch.
                    if (_channel.PostProcessingSettings.RepeatedPassage is null)
                        return;
                    _channel.PostProcessingSettings.RepeatedPassage = _channel.PostProcessingSettings.RepeatedPassage with { Count = RepeatedPassageCount };
                    break;
                case nameof(RepeatedPassageInterval):
                    if (_channel.PostProcessingSettings.RepeatedPassage is null)
                        return;
                    _channel.PostProcessingSettings.RepeatedPassage = _channel.PostProcessingSettings.RepeatedPassage with { Interval = RepeatedPassageInterval };
                    break;
                case nameof(SelectedParking):
                    if (_channel.PostProcessingSettings.Parking is null)
                        return;

                    // Any group other than the default must have an ID in Guid form, because
                    // Guid.Parse throws a FormatException otherwise.
                    _channel.PostProcessingSettings.Parking.ParkingID = SelectedParking == DefaultParkingGroup
                        ? null
                        : Guid.Parse(SelectedParking.ID);
                    break;
            }
        }

        /// <summary>
        /// The entrance carries only the direction; Undefined yields null so that no entrance is
        /// stored.
        /// </summary>
        private static ParkingEntrance? CreateEntrance(MovingDirection direction)
        {
            if(direction == Undefined)
                return null;

            return new ParkingEntrance { Direction = direction };
        }

        /// <summary>
        /// Each of the eight listed directions maps to its opposite; Unknown or any unlisted value
        /// maps to Unknown.
        /// </summary>
        private static MovingDirection InverseDirection(MovingDirection direction)
        {
            return direction switch
            {
                MovingDirection.ClockWise => MovingDirection.Counterclockwise,
                MovingDirection.Counterclockwise => MovingDirection.ClockWise,
                MovingDirection.Left => MovingDirection.Right,
                MovingDirection.Right => MovingDirection.Left,
                MovingDirection.Toward => MovingDirection.Backward,
                MovingDirection.Up => MovingDirection.Down,
                MovingDirection.Down => MovingDirection.Up,
                MovingDirection.Backward => MovingDirection.Toward,
                _ => MovingDirection.Unknown
            };
        }

        /// <summary>
        /// Toggles rather than only initializes: each run flips IsEnabled, creating default
        /// settings first if none exist, then refreshes the view.
        /// </summary>
        private void InitializeParking()
        {
            _channel.PostProcessingSettings.Parking ??= new ParkingSettings();
            _channel.PostProcessingSettings.Parking.IsEnabled = !_channel.PostProcessingSettings.Parking.IsEnabled;
            SetParkingProperties(_channel.PostProcessingSettings.Parking);
        }

        private void SetParkingProperties(ParkingSettings settings)
        {
            IsParkingEnabled = settings.IsEnabled;

            var enterDirection = settings.Enter?.Direction;
            // для новой версии видеоаналитики. при изменении направлений с пред. версии
            if (enterDirection is not null && !CanUseNewDirections && !AvailableDirections.Contains(enterDirection.Value))
            {
                SelectedEnterDirection = Undefined;
                // Writes the cleared entrance explicitly, so it is cleared even if the property
                // setter raises no change.
                _channel.PostProcessingSettings.Parking.Enter = CreateEntrance(SelectedEnterDirection);
            }
            else
                SelectedEnterDirection = enterDirection ?? Undefined;

            var exitDirection = settings.Exit?.Direction;
            if (exitDirection is not null && !CanUseNewDirections && !AvailableDirections.Contains(exitDirection.Value))
            {
                SelectedExitDirection = Undefined;
                _channel.PostProcessingSettings.Parking.Exit = CreateEntrance(SelectedExitDirection);
            }
            else
                SelectedExitDirection = exitDirection ?? Undefined;

            UseRelatedDirections = settings.UseRelatedDirections;
        }

        /// <summary>
        /// The default entry is always placed first so the list is never empty. A stored ParkingID
        /// is matched by comparing each group's ID with the Guid's ToString form; when nothing
        /// matches, the default is selected.
        /// </summary>
        private async Task RequestParkingGroupsAsync([CanBeNull] ParkingSettings? settings, CancellationToken cancellationToken)
        {
            IReadOnlyList<ParkingGroup> groups = await ParkingGroupManipulation.GetGroupsAsync(cancellationToken).ConfigureAwait(true);
            var allGroups = new List<ParkingGroup> { DefaultParkingGroup };
            allGroups.AddRange(groups);

            ParkingGroups = allGroups;

            if (settings?.ParkingID is null)
            {
                SelectedParking = DefaultParkingGroup;
                return;
            }

            SelectedParking = ParkingGroups.FirstOrDefault(x => x.ID == settings.ParkingID.ToString()) ?? DefaultParkingGroup;
        }
    }
    
    /// <summary>
    /// Stands for "no specific group" in the list; only Name is set, and its ID is never parsed
    /// because OnPropertyChanged checks for the shared instance first.
    /// </summary>
    public class DefaultParkingGroup : ParkingGroup
    {
        public DefaultParkingGroup()
        {
            Name = "По умолчанию";
        }
    }
}
