/*
 * Backs the editor for one sound-notification source: it picks a channel or camera pin as the
 * source, an event type for that source, the event-type-specific parameters, a sound and a
 * schedule, and keeps them in sync with a SoundNotificationSource model through Catel property
 * mapping. The constructor restores the event type from the model, first by saved name and then by
 * inference from the model's event type and group fields, and builds the grouped lists shown to
 * the user. Setting EventTypeDescription, SourceMarker, SelectedSound, Schedule, Reaction or Pose
 * routes through OnPropertyChanged, which derives the stored names and IDs and resets parameters
 * of a previous type. Drag-and-drop or the public SetChannel/SetPin calls switch the source and
 * rebuild the channel event-type list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client.Controls;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.Models.Sound;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.UICommon;
using Catel.Data;
using Catel.MVVM;
using Catel.Runtime.Serialization;
using TelreRex.Client.ViewModels.Components;
using TelreRex.Client.Localization;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// Validation rules come from SoundNotificationSourceViewModelValidator; the constructor turns
    /// off deferred validation, so they run from the start.
    /// </summary>
    [ValidateModel(typeof(SoundNotificationSourceViewModelValidator))]
    public class SoundNotificationSourceViewModel : ViewModelBase, IDropTarget
    {
        /// <summary>
        /// Injected services, all required by the constructor; the two providers resolve a
        /// SourceMarker to a channel or pin name, and LinkService lists the analytics event types a
        /// channel's modules produce.
        /// </summary>
        private IChannelsProvider ChannelsProvider { get; }
        private IChannelsPinsProvider PinsProvider { get; }
        private ISoundDescriptionManager SoundDescriptionManager { get; }

        private IAnalyticsLinkService LinkService { get; }

        /// <summary>
        /// Orders the Category groups of AvailableChannelEventTypes so the suitable-event-type
        /// group comes before every other group; it never reports two groups as equal.
        /// </summary>
        private class GroupComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                if (!(x is CollectionViewGroup) && !(y is CollectionViewGroup))
                {
                    return 1;
                }

                // ReSharper disable once PossibleNullReferenceException
                if ((string)((CollectionViewGroup)x).Name == Global.Language.AlarmMonitor_SuitableEventTypeGroupName)
                {
                    return -1;
                }

                return 1;
            }
        }

        /// <summary>
        /// Orders descriptions by Name with String.Compare, which is culture-sensitive; used by
        /// SetChannel to pick the alphabetically first suitable type.
        /// </summary>
        private class EventTypeDescriptionComparer : IComparer<EventTypeDescription>
        {
            public int Compare(EventTypeDescription x, EventTypeDescription y)
            {
                return String.Compare(x!.Name, y!.Name);
            }
        }

        /// <summary>
        /// Replaced with a new view each time the channel types are rebuilt, which is why it has a
        /// setter and raises its own change notification.
        /// </summary>
        public ListCollectionView AvailableChannelEventTypes { get; private set; }

        /// <summary>
        /// Built once from the static pin event-type list; pin sources do not get channel-specific
        /// grouping.
        /// </summary>
        public ListCollectionView AvailablePinEventTypes { get; }

        /// <summary>
        /// Channel event types for the current source channel, with the ones its analytics modules
        /// produce moved to the front and recategorised.
        /// </summary>
        private ReadOnlyObservableCollection<EventTypeDescription> AvailableTypes { get; set; }

        public SoundsComboBoxViewModel SoundsComboBoxViewModel { get; }

        /// <summary>
        /// Both commands delegate to the static GroupsControl.SelectGroup for their element type.
        /// </summary>
        public Command<SelectableElement<CarGroup>> SelectCarGroupCommand { get; }

        public Command<SelectableElement<GroupList>> SelectPersonGroupCommand { get; }

        /// <summary>
        /// These controls load group data asynchronously when a group-based event type is chosen;
        /// they are not persisted with the view model.
        /// </summary>
        [ExcludeFromSerialization]
        public PersonGroupsControl PersonGroupsControl { get; } = new PersonGroupsControl();

        [ExcludeFromSerialization]
        public CarGroupsControl CarGroupsControl { get; } = new CarGroupsControl();

        #region Properties

        public Schedule Schedule
        {
            get => GetValue<Schedule>(ScheduleProperty);
            set => SetValue(ScheduleProperty, value);
        }

        /// <summary>
        /// The model is the target of every ViewModelToModel property below; with
        /// SupportIEditableObject false, Catel does not drive the model's IEditableObject members.
        /// </summary>
        [Model(SupportIEditableObject = false)]
        public SoundNotificationSource Model
        {
            get => GetValue<SoundNotificationSource>(ModelProperty);
            private set => SetValue(ModelProperty, value);
        }

        [ViewModelToModel]
        public bool IsPinSource
        {
            get => GetValue<bool>(IsPinSourceProperty);
            private set => SetValue(IsPinSourceProperty, value);
        }

        [ViewModelToModel]
        public string SavedName
        {
            get => GetValue<string>(SavedNameProperty);
            private set => SetValue(SavedNameProperty, value);
        }

        [ViewModelToModel]
        public string SoundName
        {
            get => GetValue<string>(SoundNameProperty);
            set => SetValue(SoundNameProperty, value);
        }

        [ViewModelToModel]
        public Marker SourceMarker
        {
            get => GetValue<Marker>(SourceMarkerProperty);
            set => SetValue(SourceMarkerProperty, value);
        }

        [ViewModelToModel]
        public Guid EventTypeID
        {
            get => GetValue<Guid>(EventTypeIDProperty);
            set => SetValue(EventTypeIDProperty, value);
        }

        [ViewModelToModel]
        public string EventTypeDescriptionName
        {
            get => GetValue<string>(EventTypeDescriptionNameProperty);
            private set => SetValue(EventTypeDescriptionNameProperty, value);
        }

        [ViewModelToModel]
        public GroupList GroupList
        {
            get => GetValue<GroupList>(GroupListProperty);
            set => SetValue(GroupListProperty, value);
        }

        [ViewModelToModel]
        public ObservableCollection<GroupList> PersonGroups
        {
            get => GetValue<ObservableCollection<GroupList>>(PersonGroupsProperty);
            set => SetValue(PersonGroupsProperty, value);
        }

        [ViewModelToModel]
        public CarGroup CarGroup
        {
            get => GetValue<CarGroup>(CarGroupProperty);
            set => SetValue(CarGroupProperty, value);
        }

        [ViewModelToModel]
        public ObservableCollection<CarGroup> CarGroups
        {
            get => GetValue<ObservableCollection<CarGroup>>(CarGroupsProperty);
            set => SetValue(CarGroupsProperty, value);
        }

        [ViewModelToModel]
        public string CarNumber
        {
            get => GetValue<string>(CarNumberProperty);
            set => SetValue(CarNumberProperty, value);
        }

        [ViewModelToModel]
        public string WagonNumber
        {
            get => GetValue<string>(WagonNumberProperty);
            set => SetValue(WagonNumberProperty, value);
        }

        [ViewModelToModel]
        public string TextIntegrationText
        {
            get => GetValue<string>(TextIntegrationTextProperty);
            set => SetValue(TextIntegrationTextProperty, value);
        }

        [ViewModelToModel]
        public string CodeRecognizedText
        {
            get => GetValue<string>(CodeRecognizedTextProperty);
            set => SetValue(CodeRecognizedTextProperty, value);
        }

        /// <summary>
        /// Reaction and Pose are excluded from serialization and not mapped; only their names
        /// (ReactionName, PoseName) reach the model, and the constructor rebuilds these objects
        /// from the names.
        /// </summary>
        [ExcludeFromSerialization]
        public GestureReactionClassType Reaction
        {
            get => GetValue<GestureReactionClassType>(ReactionProperty);
            set => SetValue(ReactionProperty, value);
        }

        [ExcludeFromSerialization]
        public PoseDetectedClassType Pose
        {
            get => GetValue<PoseDetectedClassType>(PoseProperty);
            set => SetValue(PoseProperty, value);
        }

        [ViewModelToModel]
        public string ReactionName
        {
            get => GetValue<string>(ReactionNameProperty);
            set => SetValue(ReactionNameProperty, value);
        }

        [ViewModelToModel]
        public string PoseName
        {
            get => GetValue<string>(PoseNameProperty);
            set => SetValue(PoseNameProperty, value);
        }

        [ExcludeFromSerialization]
        public ISoundDescription SelectedSound
        {
            get => GetValue<ISoundDescription>(SelectedSoundProperty);
            set => SetValue(SelectedSoundProperty, value);
        }

        /// <summary>
        /// Not mapped to the model; it persists as EventTypeDescriptionName and EventTypeID, which
        /// OnPropertyChanged sets whenever this changes.
        /// </summary>
        [ExcludeFromSerialization]
        public EventTypeDescription EventTypeDescription
        {
            get => GetValue<EventTypeDescription>(EventTypeDescriptionProperty);
            set => SetValue(EventTypeDescriptionProperty, value);
        }

        #endregion Properties

        public SoundNotificationSourceViewModel(SoundNotificationSource model, IChannelsProvider channelsProvider,
            IChannelsPinsProvider pinsProvider, ISoundDescriptionManager soundDescriptionManager,
            IViewModelFactory viewModelFactory, IScheduleOptions scheduleOptions, IAnalyticsLinkService linkService)
        {
            // The factory and schedule options are only used during construction, so they are
            // checked but not stored.
            if (viewModelFactory == null)
            {
                throw new ArgumentNullException(nameof(viewModelFactory));
            }

            if (scheduleOptions == null)
            {
                throw new ArgumentNullException(nameof(scheduleOptions));
            }

            ChannelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
            PinsProvider = pinsProvider ?? throw new ArgumentNullException(nameof(pinsProvider));
            SoundDescriptionManager = soundDescriptionManager ?? throw new ArgumentNullException(nameof(soundDescriptionManager));
            LinkService = linkService ?? throw new ArgumentNullException(nameof(linkService));

            // Model must be assigned before any mapped property is read, since SoundName,
            // IsPinSource and EventTypeDescriptionName below take their values from it.
            Model = model ?? throw new ArgumentNullException(nameof(model));
            // Assigning Schedule goes through OnPropertyChanged, which writes a non-null
            // schedule's ID back to the model.
            Schedule = scheduleOptions.FindSchedule(model.ScheduleID);

            var modelEventType = model.EventType!;

            // An empty or whitespace sound name skips the lookup and leaves SelectedSound null.
            if (!string.IsNullOrWhiteSpace(SoundName))
            {
                SelectedSound = SoundDescriptionManager.FindSoundDescription(SoundName);
            }

            // A marker that matches no channel gives null, and InitializeTypes then keeps the
            // unmodified default list.
            var selectedSourceChannel = channelsProvider.FindAnyChannel(Model.SourceMarker);
            InitializeTypes(selectedSourceChannel);

            // The saved description name is tried first; only when no entry has that name is the
            // type inferred from the model's event type and group fields.
            var collectionEventTypes = IsPinSource ? SoundNotificationViewModel.AvailablePinEventTypesStatic : AvailableTypes;
            var eventTypeDescription = collectionEventTypes.FirstOrDefault(x => x.Name == EventTypeDescriptionName)
                                       ?? GetEventTypeDescription(model, collectionEventTypes, modelEventType);

            // This assignment runs OnPropertyChanged while SoundsComboBoxViewModel is still null,
            // so the sound filter is applied separately below; the old value is null here, so
            // loaded parameters are not cleared unless the type falls in the catch-all branch.
            EventTypeDescription = eventTypeDescription;

            InitializeCollectionEventTypes();

            AvailablePinEventTypes = new ListCollectionView(SoundNotificationViewModel.AvailablePinEventTypesStatic.ToList());
            AvailablePinEventTypes.GroupDescriptions.Add(new PropertyGroupDescription("Category"));

            SoundsComboBoxViewModel = viewModelFactory.CreateViewModel<SoundsComboBoxViewModel>(SelectedSound, null);
            // The handler is attached before the sound is pushed in, so the combo box's selection
            // flows back into SelectedSound from here on.
            SoundsComboBoxViewModel.PropertyChanged += SoundsComboBoxViewModelOnPropertyChanged;
            SoundsComboBoxViewModel.SelectedSound = SelectedSound;
            if (EventTypeDescription != null)
            {
                SoundsComboBoxViewModel.Filter(EventTypeDescription.Type);
            }

            SelectCarGroupCommand = new Command<SelectableElement<CarGroup>>(GroupsControl<CarGroup, SoundNotificationSourceViewModel>.SelectGroup);
            SelectPersonGroupCommand = new Command<SelectableElement<GroupList>>(GroupsControl<GroupList, SoundNotificationSourceViewModel>.SelectGroup);

            DeferValidationUntilFirstSaveCall = false;

            // Restores the gesture or pose object whose default name equals the saved name, so the
            // selector shows the stored choice.
            if (EventTypeDescription is GestureEventTypeDescription)
            {
                Reaction = KnownGestureReactionTypes.GestureReactionEventsClasses.FirstOrDefault(x => GestureReactionDefaultNames.GetName(x) == ReactionName);
            }

            if (EventTypeDescription is PoseEventTypeDescription)
            {
                Pose = KnownPosesTypes.PosesEventsClasses.FirstOrDefault(x => PoseDetectedDefaultNames.GetName(x) == PoseName);
            }
        }

        /// <summary>
        /// Starts from the static channel event-type list and, for each analytics event type
        /// reported by the channel's modules, moves the matching description to the front and sets
        /// its Category to the suitable-type group name. A type reported twice is removed and
        /// reinserted again, so later matches end up ahead of earlier ones; for example, modules
        /// reporting A then B give the order B, A, then the rest. Types with no matching
        /// description are ignored.
        /// </summary>
        private void InitializeTypes(IServerChannel selectedSourceChannel)
        {
            var availableTypes = SoundNotificationViewModel.GetAvailableEventTypesForChannel().ToList();
            if (selectedSourceChannel != null)
            {
                foreach (var type in LinkService.GetChannelModules(selectedSourceChannel).SelectMany(m => m.GetAnalyticsEventTypes()))
                {
                    var item = availableTypes.FirstOrDefault(t => t.Type == type);
                    if (item != null)
                    {
                        availableTypes.Remove(item);
                        item.Category = Global.Language.AlarmMonitor_SuitableEventTypeGroupName;
                        availableTypes.Insert(0, item);
                    }
                }
            }

            // The result is wrapped read-only and the change raised by hand, since AvailableTypes
            // is a plain property and not a registered Catel property.
            AvailableTypes = new ReadOnlyObservableCollection<EventTypeDescription>(new ObservableCollection<EventTypeDescription>(availableTypes));
            RaisePropertyChanged(this, "AvailableTypes");
        }

        /// <summary>
        /// Builds a view over AvailableTypes grouped by Category, with GroupComparer putting the
        /// suitable group first and entries sorted by Name within each group; callers must run
        /// InitializeTypes first so the view sees the current list.
        /// </summary>
        private void InitializeCollectionEventTypes()
        {
            AvailableChannelEventTypes = new ListCollectionView(AvailableTypes);
            var sort = new SortDescription("Name", ListSortDirection.Ascending);
            AvailableChannelEventTypes.GroupDescriptions.Add(new PropertyGroupDescription { PropertyName = "Category", CustomSort = new GroupComparer() });
            AvailableChannelEventTypes.SortDescriptions.Add(sort);
            RaisePropertyChanged(this, "AvailableChannelEventTypes");
        }

        /// <summary>
        /// Unsubscribes from the combo box and detaches both collection views from their source
        /// lists before the base close runs.
        /// </summary>
        protected override Task CloseAsync()
        {
            SoundsComboBoxViewModel.PropertyChanged -= SoundsComboBoxViewModelOnPropertyChanged;
            SoundsComboBoxViewModel.CloseViewModelAsync(false);
            AvailablePinEventTypes.DetachFromSourceCollection();
            AvailableChannelEventTypes.DetachFromSourceCollection();
            return base.CloseAsync();
        }

        /// <summary>
        /// Infers a description when the saved name matched nothing. A null event type maps to the
        /// ChannelAlarm entry and a wagon-number event to the wagon description. For a car-number
        /// event the group fields decide: a single CarGroup with no CarGroups gives the car-group
        /// type, CarGroups without a CarGroup gives the car exclude type, and the same pattern on
        /// GroupList and PersonGroups gives the face or person exclude type; anything else, for
        /// example all four fields null, gives the plain car-number type. Any other event type is
        /// matched on Type, and null is returned when nothing matches.
        /// </summary>
        private EventTypeDescription GetEventTypeDescription(SoundNotificationSource model, IEnumerable<EventTypeDescription> availableEventTypes, Type modelEventType)
        {
            if (model.EventType == null)
            {
                return availableEventTypes.FirstOrDefault(x => x.Type == typeof(ChannelAlarm));
            }

            if (model.EventType == typeof(WagonNumberRecognizedEvent))
            {
                return availableEventTypes.OfType<WagonNumberEventTypeDescription>().FirstOrDefault();
            }

            if (model.EventType == typeof(CarNumberRecognizedEvent))
            {
                // These mapped group fields already hold the model's values, because the
                // constructor assigned Model before calling this method.
                if (CarGroup != null)
                {
                    if (CarGroups == null)
                    {
                        return availableEventTypes.OfType<CarGroupEventTypeDescription>().FirstOrDefault();
                    }
                }

                if (CarGroup == null && CarGroups != null)
                {
                    return availableEventTypes.OfType<CarExcludeGroupsEventTypeDescription>().FirstOrDefault();
                }

                if (GroupList != null)
                {
                    if (PersonGroups == null)
                    {
                        return availableEventTypes.OfType<FaceEventTypeDescription>().FirstOrDefault();
                    }
                }

                if (GroupList == null && PersonGroups != null)
                {
                    return availableEventTypes.OfType<PersonExcludeGroupsEventTypeDescription>().FirstOrDefault();
                }

                return availableEventTypes.OfType<CarNumberEventTypeDescription>().FirstOrDefault();
            }

            return availableEventTypes.FirstOrDefault(description => description.Type == modelEventType);
        }

        /// <summary>
        /// Copies only non-null selections from the combo box, so clearing it there leaves
        /// SelectedSound at its last value.
        /// </summary>
        private void SoundsComboBoxViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SoundsComboBoxViewModel.SelectedSound))
            {
                if (SoundsComboBoxViewModel.SelectedSound != null)
                {
                    SelectedSound = SoundsComboBoxViewModel.SelectedSound;
                }
            }
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            // A null event type forces validation so the validator can report the missing choice,
            // and the handler returns without deriving names or touching parameters.
            if (e.PropertyName == nameof(EventTypeDescription))
            {
                if (EventTypeDescription == null)
                {
                    Validate(true);
                    return;
                }

                EventTypeDescriptionName = EventTypeDescription.Name;
                EventTypeID = SoundNotificationHelper.GetEventTypeID(EventTypeDescription.Type);

                // The first assignment, made in the constructor, has no old value, so parameters
                // loaded from the model survive; every later change of type wipes them.
                if (e.OldValue != null)
                {
                    ClearParameters();
                }

                if (EventTypeDescription is FaceEventTypeDescription)
                {
                    // Group loads run in the background through TaskWatcher, which is given the
                    // message for a failed load; the handler does not wait for them.
                    TaskWatcher.Watch(PersonGroupsControl.UpdateGroupAsync(this), "Update person group failed!");
                }
                else if (EventTypeDescription is PersonExcludeGroupsEventTypeDescription)
                {
                    TaskWatcher.Watch(PersonGroupsControl.UpdateGroupsAsync(this), "Update person groups failed!");
                }
                else if (EventTypeDescription is CarGroupEventTypeDescription)
                {
                    TaskWatcher.Watch(CarGroupsControl.UpdateGroupAsync(this), "Update car group failed!");
                }
                else if (EventTypeDescription is CarExcludeGroupsEventTypeDescription)
                {
                    TaskWatcher.Watch(CarGroupsControl.UpdateGroupsAsync(this), "Update car groups failed!");
                }
                else if (EventTypeDescription is CarNumberEventTypeDescription || EventTypeDescription is WagonNumberEventTypeDescription)
                {
                }
                else if (EventTypeDescription is GestureEventTypeDescription)
                {
                    // A gesture type without a saved reaction name defaults to the
                    // NoteReactionType entry; First throws if that entry is missing from the known
                    // list.
                    if (ReactionName == null)
                    {
                        Reaction = KnownGestureReactionTypes.GestureReactionEventsClasses.First(x => x.GetType() == typeof(NoteReactionType));
                        ReactionName = GestureReactionDefaultNames.GetName(Reaction);
                    }
                }
                else if (EventTypeDescription is PoseEventTypeDescription)
                {
                    // Same defaulting for poses, using the standing pose entry.
                    if (PoseName == null)
                    {
                        Pose = KnownPosesTypes.PosesEventsClasses.First(x => x.GetType() == typeof(PoseStandingDetectedClassType));
                        PoseName = PoseDetectedDefaultNames.GetName(Pose);
                    }
                }
                else
                {
                    // Event types with no specific parameters always clear them, even on the first
                    // assignment in the constructor.
                    ClearParameters();
                }

                // The null check covers the constructor, where this runs before
                // SoundsComboBoxViewModel exists.
                if (EventTypeDescription.Type != null && SoundsComboBoxViewModel != null)
                {
                    SoundsComboBoxViewModel.ChangedEventType(EventTypeDescription.Type);
                }
            }
            else if (e.PropertyName == nameof(SourceMarker))
            {
                // Which provider is asked depends on IsPinSource, so callers set IsPinSource
                // before SourceMarker; a marker that matches nothing sets SavedName to null.
                SavedName = IsPinSource ? PinsProvider.FindAnyPin(SourceMarker)?.Name : ChannelsProvider.FindAnyChannel(SourceMarker)?.Name;
            }
            else if (e.PropertyName == nameof(SelectedSound))
            {
                SoundName = SelectedSound?.SoundName;
            }
            else if (e.PropertyName == nameof(Schedule))
            {
                // A null schedule leaves the model's ScheduleID unchanged.
                if (Schedule != null)
                {
                    Model.ScheduleID = Schedule.ScheduleID;
                }
            }
            else if (e.PropertyName == nameof(Reaction))
            {
                ReactionName = GestureReactionDefaultNames.GetName(Reaction);
            }
            else if (e.PropertyName == nameof(Pose))
            {
                PoseName = PoseDetectedDefaultNames.GetName(Pose);
            }

            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Resets every type-specific parameter, clearing group collections before dropping them;
        /// PoseName is not reset here, so a pose name chosen earlier stays in place.
        /// </summary>
        private void ClearParameters()
        {
            CarNumber = null;
            WagonNumber = null;
            CarGroup = null;
            CarGroups?.Clear();
            CarGroups = null;
            GroupList = null;
            PersonGroups?.Clear();
            PersonGroups = null;
            ReactionName = null;
        }

        /// <summary>
        /// Accepts a channel that passes CanAddChannelInUserListNoAdam or any pin drag data; for
        /// other data the effects are left as they were, so the drop is not offered.
        /// </summary>
        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            if (dropInfo.Data is IServerChannel channel && channel.CanAddChannelInUserListNoAdam() || dropInfo.Data is PinDragInfo)
            {
                dropInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
            }
        }

        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            // The channel check is repeated because Drop can be reached without a matching
            // DragOver; a channel that fails it falls through to the pin check and is ignored.
            if (dropInfo.Data is IServerChannel channel && channel.CanAddChannelInUserListNoAdam())
            {
                SetChannel(channel);
                return;
            }

            if (dropInfo.Data is PinDragInfo pinDragInfo)
            {
                SetPin(pinDragInfo);
            }
        }

        /// <summary>
        /// Only a switch from a channel source to a pin source resets the event type to the first
        /// pin type; moving between pins keeps the current type and parameters.
        /// </summary>
        private void SetPin(PinDragInfo pinDragInfo)
        {
            var oldIsPinSource = IsPinSource;
            IsPinSource = true;
            SourceMarker = pinDragInfo.Marker;
            if (!oldIsPinSource)
            {
                EventTypeDescription = SoundNotificationViewModel.AvailablePinEventTypesStatic.FirstOrDefault();
            }
        }

        public void SetPin(ICameraPin pinDragInfo)
        {
            // Wraps in and out pins in drag-info objects with no-op callbacks so they share the
            // drop path; any other pin kind is ignored.
            var info = pinDragInfo switch
            {
                ICameraInPin inPin => InPinDragInfo.CreateFrom(inPin, _ => { }),
                ICameraOutPin outPin => OutPinDragInfo.CreateFrom(outPin, _ => { }),
                _ => (PinDragInfo)null
            };

            if (info != null)
            {
                SetPin(info);
            }
        }

        /// <summary>
        /// Channels that fail CanAddChannelInUserListNoAdam are ignored with no change of state.
        /// </summary>
        public void SetChannel(IServerChannel channel)
        {
            if (channel.CanAddChannelInUserListNoAdam())
            {
                var oldIsPinSource = IsPinSource;
                IsPinSource = false;
                SourceMarker = channel.Marker;
                // The channel's analytics modules change which types count as suitable, so both
                // the list and its grouped view are rebuilt before a type is chosen.
                InitializeTypes(channel);
                InitializeCollectionEventTypes();

                // Picks the alphabetically first suitable type, for example "Crowd" ahead of
                // "Face"; with no suitable types it falls back to the entry with the hard-coded
                // name, which may be null and then triggers forced validation.
                var types = AvailableTypes.Where(x => x.Category == Global.Language.AlarmMonitor_SuitableEventTypeGroupName).ToList();
                if (types.Count != 0)
                {
                    types.Sort(new EventTypeDescriptionComparer());
                    EventTypeDescription = types.First();
                }
                else
                {
                    EventTypeDescription = AvailableTypes.FirstOrDefault(x => x.Name == "Движение");
                }

                // Coming from a pin source overrides that choice with the first entry of the
                // static channel list; each assignment runs OnPropertyChanged again, so parameters
                // are cleared once more.
                if (oldIsPinSource)
                {
                    EventTypeDescription = SoundNotificationViewModel.AvailableChannelEventTypesStatic.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Catel property registrations backing the GetValue/SetValue accessors above; each key is
        /// the storage handle for one property.
        /// </summary>
        public static readonly PropertyData ModelProperty = RegisterProperty<SoundNotificationSourceViewModel, SoundNotificationSource>(x => x.Model);
        public static readonly PropertyData SavedNameProperty = RegisterProperty<SoundNotificationSourceViewModel, string>(x => x.SavedName);
        public static readonly PropertyData SourceMarkerProperty = RegisterProperty<SoundNotificationSourceViewModel, Marker>(x => x.SourceMarker);
        public static readonly PropertyData EventTypeIDProperty = RegisterProperty<SoundNotificationSourceViewModel, Guid>(x => x.EventTypeID);
        public static readonly PropertyData EventTypeDescriptionProperty = RegisterProperty<SoundNotificationSourceViewModel, EventTypeDescription>(x => x.EventTypeDescription);
        public static readonly PropertyData EventTypeDescriptionNameProperty = RegisterProperty<SoundNotificationSourceViewModel, string>(x => x.EventTypeDescriptionName);
        public static readonly PropertyData IsPinSourceProperty = RegisterProperty<SoundNotificationSourceViewModel, bool>(x => x.IsPinSource);
        public static readonly PropertyData SoundNameProperty = RegisterProperty<SoundNotificationSourceViewModel, string>(x => x.SoundName);
        public static readonly PropertyData SelectedSoundProperty = RegisterProperty<SoundNotificationSourceViewModel, ISoundDescription>(x => x.SelectedSound);
        public static readonly PropertyData ScheduleProperty = RegisterProperty<SoundNotificationSourceViewModel, Schedule>(x => x.Schedule);
        public static readonly PropertyData GroupListProperty = RegisterProperty<SoundNotificationSourceViewModel, GroupList>(x => x.GroupList);
        public static readonly PropertyData PersonGroupsProperty = RegisterProperty<SoundNotificationSourceViewModel, ObservableCollection<GroupList>>(x => x.PersonGroups);
        public static readonly PropertyData CarGroupsProperty = RegisterProperty<SoundNotificationSourceViewModel, ObservableCollection<CarGroup>>(x => x.CarGroups);
        public static readonly PropertyData CarGroupProperty = RegisterProperty<SoundNotificationSourceViewModel, CarGroup>(x => x.CarGroup);
        public static readonly PropertyData CarNumberProperty = RegisterProperty<SoundNotificationSourceViewModel, string>(x => x.CarNumber);
        public static readonly PropertyData WagonNumberProperty = RegisterProperty<SoundNotificationSourceViewModel, string>(x => x.WagonNumber);
        public static readonly PropertyData TextIntegrationTextProperty = RegisterProperty<SoundNotificationSourceViewModel, string>(x => x.TextIntegrationText);
        public static readonly PropertyData CodeRecognizedTextProperty = RegisterProperty<SoundNotificationSourceViewModel, string>(x => x.CodeRecognizedText);
        public static readonly PropertyData ReactionProperty = RegisterProperty<SoundNotificationSourceViewModel, GestureReactionClassType>(x => x.Reaction);
        public static readonly PropertyData PoseProperty = RegisterProperty<SoundNotificationSourceViewModel, PoseDetectedClassType>(x => x.Pose);
        public static readonly PropertyData ReactionNameProperty = RegisterProperty<SoundNotificationSourceViewModel, string>(x => x.ReactionName);
        public static readonly PropertyData PoseNameProperty = RegisterProperty<SoundNotificationSourceViewModel, string>(x => x.PoseName);
    }
}
