/*
 * Edits the settings of one video panel device rule. A Catel view model wraps a
 * VideoPanelDeviceSettings model and exposes the event type, schedule, target video panel and
 * source as bindable properties. OnPropertyChanged copies each user change back into the model.
 * The starting values are looked up from the model's IDs once, in the constructor. Two
 * drag-and-drop targets pass dropped channels, pins and video panels into the view model through
 * callbacks. CarGroupsControl and PersonGroupsControl adapt a generic group picker to the car and
 * face event types by reading and writing the group fields of the selected event type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Catel.Data;
using Catel.IoC;
using Catel.MVVM;
using Catel.Runtime.Serialization;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;
using TelreRex.VideoPanel.VideoPanelEvents;
using TelreRex.VideoPanel.Views;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;

namespace TelreRex.VideoPanel.ViewModels
{
    /// <summary>
    /// Abstract base for the device settings editors; subclasses pass their own settings model type
    /// to the constructor and may add source-specific properties.
    /// </summary>
    public abstract class VideoPanelBaseSettingsViewModel : ViewModelBase
    {
        public static readonly PropertyData ModelProperty = RegisterProperty<VideoPanelBaseSettingsViewModel,
            VideoPanelDeviceSettings>(x => x.Model);

        /// <summary>
        /// With SupportIEditableObject off, Catel does not drive BeginEdit, EndEdit or CancelEdit
        /// on the model, so property writes made here land in the model at once.
        /// </summary>
        [Model(SupportIEditableObject = false)]
        public VideoPanelDeviceSettings Model
        {
            get { return GetValue<VideoPanelDeviceSettings>(ModelProperty); }
            private set { SetValue(ModelProperty, value); }
        }

        public static readonly PropertyData EventTypeProperty = RegisterProperty<VideoPanelBaseSettingsViewModel,
            IVideoPanelDeviceEventType>(x => x.EventType);

        /// <summary>
        /// Kept out of Catel serialization; the model's own EventType is the persisted value and is
        /// synced from this property in OnPropertyChanged.
        /// </summary>
        [ExcludeFromSerialization]
        public IVideoPanelDeviceEventType EventType
        {
            get { return GetValue<IVideoPanelDeviceEventType>(EventTypeProperty); }
            set { SetValue(EventTypeProperty, value); }
        }

        public IScheduleOptions ScheduleOptions { get; }

        public static readonly PropertyData ScheduleProperty = RegisterProperty<VideoPanelBaseSettingsViewModel,
            Schedule?>(x => x.Schedule);

        [ExcludeFromSerialization]
        public Schedule? Schedule
        {
            get { return GetValue<Schedule?>(ScheduleProperty); }
            set { SetValue(ScheduleProperty, value); }
        }

        private IVideoPanelService VideoPanelService { get; }

        protected IChannelsProvider ChannelsProvider { get; }

        public static readonly PropertyData SelectedVideoPanelProperty =
            RegisterProperty<VideoPanelBaseSettingsViewModel, Client.SDK.VideoPanel?>(x => x.SelectedVideoPanel);

        [ExcludeFromSerialization]
        public Client.SDK.VideoPanel? SelectedVideoPanel
        {
            get { return GetValue<Client.SDK.VideoPanel?>(SelectedVideoPanelProperty); }
            set { SetValue(SelectedVideoPanelProperty, value); }
        }

        public static readonly PropertyData SourceNameProperty = RegisterProperty<VideoPanelBaseSettingsViewModel,
            string?>(x => x.SourceName);

        /// <summary>
        /// Catel maps this property onto the model's property of the same name, so setting
        /// SourceName from a drop also updates the model.
        /// </summary>
        [ViewModelToModel]
        public string? SourceName
        {
            get { return GetValue<string?>(SourceNameProperty); }
            set { SetValue(SourceNameProperty, value); }
        }

        public DropChannel ChannelDropHandler { get; }

        public DropVideoPanel VideoPanelDropHandler { get; }

        /// <summary>
        /// A view over the model's available event types, sorted by name and grouped against the
        /// event types that suit the source at construction time.
        /// </summary>
        public ListCollectionView AvailableEventTypesCollectionView { get; }

        /// <summary>
        /// Both commands delegate to the static SelectGroup of the generic group control, so the
        /// selection logic is shared between cars and persons.
        /// </summary>
        public Command<SelectableElement<CarGroup>> SelectCarGroupCommand { get; }

        public Command<SelectableElement<GroupList>> SelectPersonGroupCommand { get; }

        [ExcludeFromSerialization]
        public PersonGroupsControl PersonGroupsControl { get; } = new();

        [ExcludeFromSerialization]
        public CarGroupsControl CarGroupsControl { get; } = new();

        /// <summary>
        /// linkService is used only to compute the suitable event types here and is not kept.
        /// </summary>
        protected VideoPanelBaseSettingsViewModel(VideoPanelDeviceSettings model,
            IChannelsProvider channelsProvider, IScheduleOptions scheduleOptions,
            IVideoPanelService videoPanelService, IAnalyticsLinkService linkService)
        {
            Model = model ?? throw new ArgumentNullException(nameof(model));
            ChannelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
            ScheduleOptions = scheduleOptions ?? throw new ArgumentNullException(nameof(scheduleOptions));
            VideoPanelService = videoPanelService ?? throw new ArgumentNullException(nameof(videoPanelService));

            EventType = Model.EventType;
            // The lookup result is nullable, so an unknown ScheduleID leaves Schedule null until
            // the user picks one.
            Schedule = ScheduleOptions.FindSchedule(Model.ScheduleID);

            SelectedVideoPanel = VideoPanelService.Find(Model.VideoPanelID);

            // A null list of available event types becomes an empty list, so the collection view
            // is always built over a real list.
            var eventTypes = Model.GetAvailableEventTypes()?.ToList() ?? new List<IVideoPanelDeviceEventType>();
            // Computed once from the source marker present at construction, so a source dropped
            // later does not regroup the list.
            var suitableEventTypes =
                VideoPanelInternalHelper.GetSuitableEventTypes(ChannelsProvider, linkService, Model.SourceMarker);
            AvailableEventTypesCollectionView = new ListCollectionView(eventTypes);
            // "Name" is a property path resolved at runtime, so renaming that property on the
            // event types silently drops the sort.
            var description = new SortDescription("Name", ListSortDirection.Ascending);
            AvailableEventTypesCollectionView.SortDescriptions.Add(description);
            AvailableEventTypesCollectionView.GroupDescriptions.Add(new AlarmEventTypeGroupDescription(suitableEventTypes));

            SelectCarGroupCommand = new Command<SelectableElement<CarGroup>>(GroupsControl<
                CarGroup, IVideoPanelDeviceEventType>.SelectGroup);
            SelectPersonGroupCommand = new Command<SelectableElement<GroupList>>(GroupsControl<
                GroupList, IVideoPanelDeviceEventType>.SelectGroup);

            ChannelDropHandler = new DropChannel(OnChannelDropped, OnPinDropped);
            VideoPanelDropHandler = new DropVideoPanel(OnVideoPanelDropped);

            // Init
            DeferValidationUntilFirstSaveCall = false;
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(SelectedVideoPanel))
            {
                // Clearing the selection leaves the model's VideoPanelID at its last value.
                if (SelectedVideoPanel != null)
                {
                    Model.VideoPanelID = SelectedVideoPanel.ID;
                }
            }
            else if (e.PropertyName == nameof(EventType))
            {
                if (EventType == null)
                {
                    // Re-runs validation so the missing-event-type error appears; the model keeps
                    // its previous event type.
                    Validate(true);
                }
                else
                {
                    // Skips the write when the model already holds this event type, such as the
                    // value copied from it in the constructor.
                    if (!Equals(Model.EventType, EventType))
                    {
                        Model.EventType = EventType;
                    }

                    // These four checks are separate ifs, so an event type matching more than one
                    // of these types would start every matching update.
                    if (EventType is VideoPanelFaceRecognizedEventType faceRecognizedEventType)
                    {
                        // The group refresh is not awaited; TaskWatcher.Watch receives the running
                        // task along with the failure message.
                        TaskWatcher.Watch(
                            PersonGroupsControl.UpdateGroupAsync(faceRecognizedEventType),
                            "Update person group failed!");
                    }

                    if (EventType is VideoPanelFaceExcludeGroupsEventType faceExcludeGroupsEventType)
                    {
                        TaskWatcher.Watch(
                            PersonGroupsControl.UpdateGroupsAsync(faceExcludeGroupsEventType),
                            "Update person groups failed!");
                    }

                    if (EventType is VideoPanelCarGroupEventType carGroupEventType)
                    {
                        TaskWatcher.Watch(
                            CarGroupsControl.UpdateGroupAsync(carGroupEventType),
                            "Update car group failed!");
                    }

                    if (EventType is VideoPanelCarExcludeGroupsEventType carExcludeGroupsEventType)
                    {
                        TaskWatcher.Watch(
                            CarGroupsControl.UpdateGroupsAsync(carExcludeGroupsEventType),
                            "Update car groups failed!");
                    }
                }
            }
            else if (e.PropertyName == nameof(Schedule))
            {
                // A null schedule leaves the model's ScheduleID unchanged.
                if (Schedule != null)
                {
                    Model.ScheduleID = Schedule.ScheduleID;
                }
            }
        }

        /// <summary>
        /// Marker goes straight to the model, while the name goes through SourceName so it is
        /// mapped to the model and raises change notification.
        /// </summary>
        private void OnChannelDropped(IServerChannel channel)
        {
            Model.SourceMarker = channel.Marker;
            SourceName = channel.Name;
        }

        private void OnPinDropped(PinDragInfo dragInfo)
        {
            Model.SourceMarker = dragInfo.Marker;
            SourceName = dragInfo.Name;
        }

        /// <summary>
        /// Goes through the property so OnPropertyChanged copies the panel ID into the model.
        /// </summary>
        private void OnVideoPanelDropped(Client.SDK.VideoPanel videoPanel)
        {
            SelectedVideoPanel = videoPanel;
        }
    }

    /// <summary>
    /// Drop target for the source field: accepts server channels that pass the helper check, and
    /// pin drag payloads, handing each to its callback.
    /// </summary>
    public class DropChannel : NotifyObject, IDropTarget
    {
        private Action<IServerChannel> OnChannelDropped { get; }
        private Action<PinDragInfo> OnPinDropped { get; }

        public DropChannel(Action<IServerChannel> onChannelDropped, Action<PinDragInfo> onPinDropped)
        {
            OnChannelDropped = onChannelDropped ?? throw new ArgumentNullException(nameof(onChannelDropped));
            OnPinDropped = onPinDropped ?? throw new ArgumentNullException(nameof(onPinDropped));
        }

        public void Drop(IDropInfo dropInfo)
        {
            // A channel that fails the helper check is not passed to the channel callback.
            if (dropInfo.Data is IServerChannel channel && ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
            {
                OnChannelDropped(channel);
            }
            else if (dropInfo.Data is PinDragInfo dragInfo)
            {
                OnPinDropped(dragInfo);
            }
        }

        public void DragOver(IDropInfo dropInfo)
        {
            // Sets effects only for data Drop would accept; for anything else the effects stay as
            // they were.
            if (dropInfo.Data is IServerChannel channel && ServerChannelHelper.CanAddChannelInUserListNoAdam(channel)
                || dropInfo.Data is PinDragInfo)
            {
                dropInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
            }
        }
    }

    /// <summary>
    /// Drop target that accepts video panel item view models and hands their VideoPanel to the
    /// callback.
    /// </summary>
    public class DropVideoPanel : NotifyObject, IDropTarget
    {
        private Action<Client.SDK.VideoPanel> OnVideoPanelDropped { get; }

        public DropVideoPanel(Action<Client.SDK.VideoPanel> onVideoPanelDropped)
        {
            OnVideoPanelDropped = onVideoPanelDropped ?? throw new ArgumentNullException(nameof(onVideoPanelDropped));
        }

        public void Drop(IDropInfo dropInfo)
        {
            if (dropInfo.Data is VideoPanelItemViewModel video)
            {
                OnVideoPanelDropped(video.VideoPanel);
            }
        }

        public void DragOver(IDropInfo dropInfo)
        {
            if (dropInfo.Data is VideoPanelItemViewModel)
            {
                dropInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
            }
        }
    }


    /// <summary>
    /// Group picker adapter for car rules: one group for VideoPanelCarGroupEventType, an exclusion
    /// set for VideoPanelCarExcludeGroupsEventType.
    /// </summary>
    public class CarGroupsControl : GroupsControl<CarGroup, IVideoPanelDeviceEventType>
    {
        protected override bool GroupFunc(CarGroup element, IVideoPanelDeviceEventType ev)
        {
            var videoPanelDeviceEvent = ev as VideoPanelCarGroupEventType;
            // Any other event type, or a null Group, gives null, which does not equal a non-null
            // element ID.
            return videoPanelDeviceEvent?.Group?.ID == element.ID;
        }

        protected override bool GroupsFunc(CarGroup element, IVideoPanelDeviceEventType ev)
        {
            if (ev is VideoPanelCarExcludeGroupsEventType excludeGroupsEvent)
            {
                // Checks membership by ID, so for Groups with IDs 3 and 7, element 7 is true and
                // element 5 is false; a null Groups is false.
                return excludeGroupsEvent.Groups?.Any(y => y.ID == element.ID) ?? false;
            }

            return false;
        }

        protected override Task<IReadOnlyList<CarGroup>> GetGroupsAsync(CancellationToken cancellationToken)
        {
            // The car group service is resolved from the Catel dependency resolver on every call.
            var carGroupService = this.GetDependencyResolver().Resolve<ICarGroupService>();
            return carGroupService.GetAllGroupsAsync(cancellationToken);
        }

        protected override void SetGroupsValue(IVideoPanelDeviceEventType deviceEventType,
            IReadOnlyList<SelectableElement<CarGroup>> selectableElements)
        {
            if (deviceEventType is VideoPanelCarExcludeGroupsEventType excludeGroupsEvent)
            {
                // Replaces the whole collection with the checked elements: for A, B and C with A
                // and C checked, Groups becomes A and C.
                excludeGroupsEvent.Groups = new ObservableCollection<CarGroup>(selectableElements.Where(x => x.IsChecked)
                    .Select(x => x.Element));
            }
        }

        protected override void SetGroupValue(IVideoPanelDeviceEventType eventType, CarGroup value)
        {
            if (eventType is VideoPanelCarGroupEventType groupForCarEventType)
            {
                groupForCarEventType.Group = value;
            }
        }

        /// <summary>
        /// Event types other than the single-group car type have no group and return null.
        /// </summary>
        protected override CarGroup? GetGroupValue(IVideoPanelDeviceEventType eventType)
        {
            if (eventType is VideoPanelCarGroupEventType groupForCarEventType)
            {
                return groupForCarEventType.Group;
            }

            return null;
        }
    }

    /// <summary>
    /// Same adapter for face rules: one GroupList for VideoPanelFaceRecognizedEventType, an
    /// exclusion set for VideoPanelFaceExcludeGroupsEventType.
    /// </summary>
    public class PersonGroupsControl : GroupsControl<GroupList, IVideoPanelDeviceEventType>
    {
        protected override bool GroupFunc(GroupList element, IVideoPanelDeviceEventType ev)
        {
            return (ev as VideoPanelFaceRecognizedEventType)?.GroupList?.ID == element.ID;
        }

        protected override bool GroupsFunc(GroupList element, IVideoPanelDeviceEventType ev)
        {
            // ReSharper disable once ConvertSwitchStatementToSwitchExpression
            switch (ev)
            {
                case VideoPanelFaceExcludeGroupsEventType excludeGroupsEvent:
                    // True only when the exclusion set holds a group with the element's ID; a null
                    // set counts as no match.
                    return excludeGroupsEvent.Groups?.Any(y => y.ID == element.ID) ?? false;
            }

            return false;
        }

        protected override Task<IReadOnlyList<GroupList>> GetGroupsAsync(CancellationToken cancellationToken)
        {
            // The person group service is resolved from the dependency resolver on each load.
            IPersonGroupService groupService = this.GetDependencyResolver().Resolve<IPersonGroupService>();
            return groupService.GetAllGroupsAsync(cancellationToken);
        }

        protected override void SetGroupsValue(IVideoPanelDeviceEventType deviceEventType,
            IReadOnlyList<SelectableElement<GroupList>> selectableElements)
        {
            if (deviceEventType is VideoPanelFaceExcludeGroupsEventType excludeGroupsEvent)
            {
                // Unchecked groups are dropped, and the event type gets a new collection instead
                // of an edited one.
                excludeGroupsEvent.Groups = new ObservableCollection<GroupList>(selectableElements.Where(x => x.IsChecked)
                    .Select(x => x.Element));
            }
        }

        protected override void SetGroupValue(IVideoPanelDeviceEventType eventType, GroupList value)
        {
            if (eventType is VideoPanelFaceRecognizedEventType faceRecognized)
            {
                faceRecognized.GroupList = value;
            }
        }

        /// <summary>
        /// Returns null for every event type except the face-recognized one.
        /// </summary>
        protected override GroupList? GetGroupValue(IVideoPanelDeviceEventType eventType)
        {
            if (eventType is VideoPanelFaceRecognizedEventType faceRecognized)
            {
                return faceRecognized.GroupList;
            }

            return null;
        }
    }
}
