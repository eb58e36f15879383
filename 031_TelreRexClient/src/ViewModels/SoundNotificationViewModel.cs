/*
 * Catel view model that edits the sound-notification model's list of sources. Model.Sources is
 * what changes: the add, copy, channel and pin commands append to it, and the remove command
 * deletes from it. _linkedCollection mirrors that list by building a source view model through
 * CreateViewModel and destroying it through DeleteViewModel, and Sources exposes the mirror
 * read-only. After each add, the new view model is taken as Sources.Last(), so the mirror must be
 * updated during the Add call itself. Event-type lists for channels and pins are built once and
 * shared by all instances.
 */
using System;
using Catel.Data;
using Catel.MVVM;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.UICommon;
using TelreRex.UICommon.Collections;
using AnalyticsEvent = TelreRex.Client.SDK.AnalyticsEvent;

namespace TelreRex.Client.ViewModels
{
    public class SoundNotificationViewModel : ViewModelBase
    {
        public static readonly PropertyData ChannelsVmProperty = RegisterProperty<SoundNotificationViewModel, ChannelsViewModel>(x => x.ChannelsVm);
        public static readonly PropertyData SelectedSourceProperty = RegisterProperty<SoundNotificationViewModel, SoundNotificationSourceViewModel>(x => x.SelectedSource);

        /// <summary>
        /// Owns the per-source view models; created in the constructor and emptied and disposed in
        /// CloseAsync.
        /// </summary>
        private ObservableViewModelCollection<SoundNotificationSourceViewModel, SoundNotificationSource> _linkedCollection;

        #region Properties

        /// <summary>
        /// Read-only over _linkedCollection; it changes only when Model.Sources is edited.
        /// </summary>
        public ReadOnlyObservableCollection<SoundNotificationSourceViewModel> Sources
        {
            get;
        }


        public static readonly PropertyData ModelProperty = RegisterProperty<SoundNotificationViewModel, SoundNotificationModel>(x => x.Model);

        public static readonly PropertyData DeviceListWidthProperty = RegisterProperty<SoundNotificationViewModel, double>(x => x.DeviceListWidth);

        [Model(SupportIEditableObject = false)]
        public SoundNotificationModel Model
        {
            get
            {
                return GetValue<SoundNotificationModel>(ModelProperty);
            }
            set
            {
                SetValue<SoundNotificationModel>(ModelProperty, value, true);
            }
        }

        /// <summary>
        /// Catel maps this to the model property of the same name, so the width is stored on
        /// SoundNotificationModel.
        /// </summary>
        [ViewModelToModel(nameof(SoundNotificationViewModel.Model))]
        public double DeviceListWidth
        {
            get
            {
                return GetValue<double>(DeviceListWidthProperty);
            }
            set
            {
                SetValue<double>(DeviceListWidthProperty, value, true);
            }
        }

        private IViewModelFactory ViewModelFactory
        {
            get;
        }

        public IScheduleOptions ScheduleOptions
        {
            get;
        }

        /// <summary>
        /// Wraps scheduleOptions.Schedules rather than copying it, so later changes to the
        /// schedules show up here.
        /// </summary>
        public ReadOnlyObservableCollection<Schedule> AvailableSchedules
        {
            get;
        }

        public Command AddSourceCommand
        {
            get;
        }

        public Command<IServerChannel> AddChannelCommand
        {
            get;
        }

        public Command<ICameraPin> AddPinCommand
        {
            get;
        }

        public Command RemoveSourceCommand
        {
            get;
        }

        public Command CopySourceCommand
        {
            get;
        }

        public ChannelsViewModel ChannelsVm
        {
            get => GetValue<ChannelsViewModel>(ChannelsVmProperty);
            private set => SetValue<ChannelsViewModel>(ChannelsVmProperty, value, true);
        }

        public SoundNotificationSourceViewModel SelectedSource
        {
            get => GetValue<SoundNotificationSourceViewModel>(SelectedSourceProperty);
            set => SetValue(SelectedSourceProperty, value, true);
        }

        /// <summary>
        /// Built once during type initialization; the ObservableCollection copies the list, and the
        /// inner collection is not exposed, so the contents stay fixed.
        /// </summary>
        public static ReadOnlyObservableCollection<EventTypeDescription> AvailableChannelEventTypesStatic { get; } =
            new ReadOnlyObservableCollection<EventTypeDescription>(new ObservableCollection<EventTypeDescription>(
                GetAvailableEventTypesForChannel()));

        public static ReadOnlyObservableCollection<EventTypeDescription> AvailablePinEventTypesStatic { get; } =
            new ReadOnlyObservableCollection<EventTypeDescription>(new ObservableCollection<EventTypeDescription>(
                GetAvailableEventTypesForPin()));

        #endregion
        #region Constructors

        /// <summary>
        /// service and scheduleOptions must be non-null. The steps run in dependency order: Model
        /// before the collection that wraps Model.Sources; ScheduleOptions before it, because
        /// CreateViewModel reads the schedules; the commands before ChannelsVm, which receives two
        /// of them.
        /// </summary>
        public SoundNotificationViewModel(SoundNotificationService service, IViewModelFactory viewModelFactory,
            IScheduleOptions scheduleOptions)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }

            ViewModelFactory = viewModelFactory;

            ScheduleOptions = scheduleOptions ?? throw new System.ArgumentNullException(nameof(scheduleOptions));
            Model = service.SoundNotificationModel;
            AvailableSchedules = new ReadOnlyObservableCollection<Schedule>(scheduleOptions.Schedules);

            _linkedCollection = new ObservableViewModelCollection<SoundNotificationSourceViewModel, SoundNotificationSource>(
                    Model.Sources,
                    CreateViewModel,
                    DeleteViewModel);
            Sources = new ReadOnlyObservableCollection<SoundNotificationSourceViewModel>(_linkedCollection);

            AddSourceCommand = new Command(ExecuteAddSourceCommand, CanExecuteAddSourceCommand);
            RemoveSourceCommand = new Command(ExecuteRemoveSourceCommand, CanExecuteRemoveSourceCommand);
            CopySourceCommand = new Command(ExecuteCopySourceCommand, CanExecuteCopySourceCommand);
            AddChannelCommand = new Command<IServerChannel>(AddChannel, CanAddChannel, Global.Language.AddToView);
            AddPinCommand = new Command<ICameraPin>(AddPin, CanAddPin, Global.Language.AddToView);

            // Created without a model; pointing its connect commands at this view model makes
            // connecting a channel or pin there add a source here.
            ChannelsVm = ViewModelFactory.CreateViewModel<ChannelsViewModel>(null);
            ChannelsVm.ChannelConnectCommand = AddChannelCommand;
            ChannelsVm.PinConnectCommand = AddPinCommand;
        }
        #endregion

        /// <summary>
        /// Pins are always accepted, unlike channels, which are checked in CanAddChannel.
        /// </summary>
        private bool CanAddPin(ICameraPin cameraPin)
        {
            return true;
        }

        /// <summary>
        /// The model is added first so the mirror has created its view model; that view model, last
        /// in Sources, is selected and then given the pin.
        /// </summary>
        private void AddPin(ICameraPin cameraPin)
        {
            var model = new SoundNotificationSource();
            Model.Sources.Add(model);
            SelectedSource = Sources.Last();
            SelectedSource.SetPin(cameraPin);
        }

        /// <summary>
        /// A null channel disables the command; otherwise the channel's
        /// CanAddChannelInUserListNoAdam check decides.
        /// </summary>
        private bool CanAddChannel(IServerChannel channel)
        {
            if (channel == null)
            {
                return false;
            }

            return channel.CanAddChannelInUserListNoAdam();
        }

        /// <summary>
        /// The model is built from the channel's Marker; the view model then receives the channel
        /// itself through SetChannel.
        /// </summary>
        private void AddChannel(IServerChannel channel)
        {
            var model = new SoundNotificationSource(channel.Marker);
            Model.Sources.Add(model);
            SelectedSource = Sources.Last();
            SelectedSource.SetChannel(channel);
        }

        /// <summary>
        /// Called by the mirror when a model leaves Model.Sources; the view model is destroyed
        /// through Catel's helper.
        /// </summary>
        private void DeleteViewModel(SoundNotificationSourceViewModel viewModel)
        {
            CatelViewModelHelper.Destroy(viewModel);
        }

        /// <summary>
        /// A ScheduleID that matches none of the available schedules is overwritten on the model
        /// itself with Guid.Empty in N format. Example: with schedules A and B, a source holding C
        /// is reset and one holding A is kept. With no schedules at all, All is true on the empty
        /// list, so every source is reset.
        /// </summary>
        private SoundNotificationSourceViewModel CreateViewModel(SoundNotificationSource model)
        {
            if (ScheduleOptions.Schedules.All(x => x.ScheduleID != model.ScheduleID))
            {
                model.ScheduleID = Guid.Empty.ToString("N");
            }

            return ViewModelFactory.CreateViewModel<SoundNotificationSourceViewModel>(model);
        }

        #region Methods

        private bool CanExecuteCopySourceCommand()
        {
            return SelectedSource != null;
        }

        private bool CanExecuteRemoveSourceCommand()
        {
            return SelectedSource != null;
        }

        private bool CanExecuteAddSourceCommand()
        {
            return true;
        }

        /// <summary>
        /// The selection is read once and rechecked because the command can run without CanExecute
        /// being consulted; the clone's view model, last in Sources, becomes the selection.
        /// </summary>
        private void ExecuteCopySourceCommand()
        {
            var selectedSource = SelectedSource;
            if (selectedSource == null)
            {
                return;
            }

            var copy = selectedSource.Model.Clone();
            Model.Sources.Add(copy);

            SelectedSource = Sources.Last();
        }

        /// <summary>
        /// A default source; unlike AddChannel and AddPin, no channel or pin is set on it.
        /// </summary>
        private void ExecuteAddSourceCommand()
        {
            var model = new SoundNotificationSource();
            Model.Sources.Add(model);
            SelectedSource = Sources.Last();
        }

        /// <summary>
        /// The next selection is computed while the item is still in Sources and applied before its
        /// model is removed. If the index falls outside Sources, the selection is left unchanged.
        /// Removal goes through the model list, and the mirror then drops and destroys the view
        /// model.
        /// </summary>
        private void ExecuteRemoveSourceCommand()
        {
            var selectedSource = SelectedSource;
            if (selectedSource == null)
            {
                return;
            }

            var index = Sources.GetSelectedIndexAfterRemovingItem(selectedSource);

            if (index >= 0 && index < Sources.Count)
            {
                // Keep selection
                SelectedSource = Sources[index];
            }

            Model.Sources.Remove(selectedSource.Model);
        }

        protected override Task CloseAsync()
        {
            // The mirror is emptied before it is disposed, and both happen before the Catel base
            // close runs.
            _linkedCollection.Clear();
            _linkedCollection.Dispose();
            return base.CloseAsync();
        }

        /// <summary>
        /// Доступные типы событий для канала.
        /// </summary>
        public static IReadOnlyList<EventTypeDescription> GetAvailableEventTypesForChannel()
        {
            // Создаем список типов событий с именами по умолчанию из EventTypeDefaultNames
            List<EventTypeDescription> eventTypeDescriptions = SoundNotificationHelper.GetAllEventTypesForChannel().Select(
                type => new EventTypeDescription(type, EventTypeDefaultNames.GetName(type), GetEventTypeCategory(type))).ToList();
                
            // Each step replaces the last generic entry for one event type with specialised
            // entries at the same position, or appends them if the type is absent. Since each step
            // handles a different event type, the order of the steps only affects where appended
            // entries land. Earlier duplicates of a type are left in place.
            InsertFaceEvents(eventTypeDescriptions);
            InsertWagonDescription(eventTypeDescriptions);
            InsertGestureEvent(eventTypeDescriptions);
            InsertPoseEvent(eventTypeDescriptions);
            InsertAdditionalEvents(eventTypeDescriptions);

            return eventTypeDescriptions;
        }

        private static void InsertPoseEvent(IList<EventTypeDescription> eventTypeDescriptions)
        {
            // The display name is looked up by the description class, not by the event type.
            var gestureEventType = new PoseEventTypeDescription(typeof(PoseDetectedEvent), EventDescriptionTypeNames.GetName(typeof(PoseEventTypeDescription)), GetEventTypeCategory(typeof(PoseDetectedEvent)));
            var existedEvent = eventTypeDescriptions.LastOrDefault(x => x.Type == typeof(PoseDetectedEvent));
            // Taken before the removal, so after Remove the index names the slot the old entry
            // held; when no entry exists, Remove(null) leaves the List unchanged and the new entry
            // is appended at Count.
            var index = existedEvent != null ? eventTypeDescriptions.IndexOf(existedEvent) : eventTypeDescriptions.Count;
            eventTypeDescriptions.Remove(existedEvent);
            eventTypeDescriptions.Insert(index, gestureEventType);
        }

        private static void InsertGestureEvent(IList<EventTypeDescription> eventTypeDescriptions)
        {
            // Same in-place replacement as InsertPoseEvent, for GestureReactionEvent.
            var gestureEventType = new GestureEventTypeDescription(typeof(GestureReactionEvent), EventDescriptionTypeNames.GetName(typeof(GestureEventTypeDescription)), GetEventTypeCategory(typeof(GestureReactionEvent)));
            var existedEvent = eventTypeDescriptions.LastOrDefault(x => x.Type == typeof(GestureReactionEvent));
            var index = existedEvent != null ? eventTypeDescriptions.IndexOf(existedEvent) : eventTypeDescriptions.Count;
            eventTypeDescriptions.Remove(existedEvent);
            eventTypeDescriptions.Insert(index, gestureEventType);
        }

        private static void InsertFaceEvents(IList<EventTypeDescription> eventTypeDescriptions)
        {
            var existedEvent = eventTypeDescriptions.LastOrDefault(x => x.Type == typeof(FaceIdentifiedEvent));
            var index = existedEvent != null ? eventTypeDescriptions.IndexOf(existedEvent) : eventTypeDescriptions.Count;

            // Both entries carry FaceIdentifiedEvent and differ only in class and name. Example:
            // [A, FaceIdentified, B] becomes [A, Face, PersonExcludeGroups, B]; with no
            // FaceIdentified entry, both are appended.
            var indentifyFace = new FaceEventTypeDescription(typeof(FaceIdentifiedEvent), EventDescriptionTypeNames.GetName(typeof(FaceEventTypeDescription)), GetEventTypeCategory(typeof(FaceIdentifiedEvent)));
            var personExcludeGroups = new PersonExcludeGroupsEventTypeDescription(typeof(FaceIdentifiedEvent), EventDescriptionTypeNames.GetName(typeof(PersonExcludeGroupsEventTypeDescription)), GetEventTypeCategory(typeof(FaceIdentifiedEvent)));

            eventTypeDescriptions.Remove(existedEvent);

            eventTypeDescriptions.Insert(index, indentifyFace);
            eventTypeDescriptions.Insert(index + 1, personExcludeGroups);
        }

        private static void InsertWagonDescription(IList<EventTypeDescription> eventTypeDescriptions)
        {
            // Same in-place replacement as InsertPoseEvent, for WagonNumberRecognizedEvent.
            var wagonEventType = new WagonNumberEventTypeDescription(typeof(WagonNumberRecognizedEvent), EventDescriptionTypeNames.GetName(typeof(WagonNumberEventTypeDescription)), GetEventTypeCategory(typeof(WagonNumberRecognizedEvent)));
            var existedEvent = eventTypeDescriptions.LastOrDefault(x => x.Type == typeof(WagonNumberRecognizedEvent));
            var index = existedEvent != null ? eventTypeDescriptions.IndexOf(existedEvent) : eventTypeDescriptions.Count;
            eventTypeDescriptions.Remove(existedEvent);
            eventTypeDescriptions.Insert(index, wagonEventType);
        }

        private static void InsertAdditionalEvents(IList<EventTypeDescription> eventTypeDescriptions)
        {
            var existedEvent = eventTypeDescriptions.LastOrDefault(x => x.Type == typeof(CarNumberRecognizedEvent));
            var index = existedEvent != null ? eventTypeDescriptions.IndexOf(existedEvent) : eventTypeDescriptions.Count;

            // The single CarNumberRecognizedEvent entry becomes three: number, group, then exclude
            // groups. Example: an entry at index 4 of 10 yields entries at 4, 5 and 6, and the
            // list grows to 12.
            var carNumberEventDescription = new CarNumberEventTypeDescription(typeof(CarNumberRecognizedEvent), EventDescriptionTypeNames.GetName(typeof(CarNumberEventTypeDescription)), GetEventTypeCategory(typeof(CarNumberRecognizedEvent)));
            var carGroupEventDescription = new CarGroupEventTypeDescription(typeof(CarNumberRecognizedEvent), EventDescriptionTypeNames.GetName(typeof(CarGroupEventTypeDescription)), GetEventTypeCategory(typeof(CarNumberRecognizedEvent)));
            var carExcludeGroupsEventDescription = new CarExcludeGroupsEventTypeDescription(typeof(CarNumberRecognizedEvent), EventDescriptionTypeNames.GetName(typeof(CarExcludeGroupsEventTypeDescription)), GetEventTypeCategory(typeof(CarNumberRecognizedEvent)));

            eventTypeDescriptions.Remove(existedEvent);

            eventTypeDescriptions.Insert(index, carNumberEventDescription);
            eventTypeDescriptions.Insert(index + 1, carGroupEventDescription);
            eventTypeDescriptions.Insert(index + 2, carExcludeGroupsEventDescription);
        }

        private static IReadOnlyList<EventTypeDescription> GetAvailableEventTypesForPin()
        {
            // Pin events get only generic entries, each named by EventTypeDefaultNames for its
            // event type.
            var eventTypeDescriptions = SoundNotificationHelper.GetAllEventTypesForPin().Select(
                type => new EventTypeDescription(type, EventTypeDefaultNames.GetName(type), GetEventTypeCategory(type))).ToList();

            return eventTypeDescriptions;
        }

        private static string GetEventTypeCategory(Type eventType)
        {
            // Checks run in order and the first match wins; anything unmatched gets the channel
            // label. IsSubclassOf is strict and ignores interfaces, so AnalyticsEvent itself falls
            // through to the channel label.
            if (eventType.IsSubclassOf(typeof(AnalyticsEvent)))
            {
                return "События аналитики";
            }

            if (eventType.IsSubclassOf(typeof(PinEvent)))
            {
                return "События контактов";
            }

            if (eventType.IsSubclassOf(typeof(OrionEvent)))
            {
                return "События 'Ориона'";
            }

            return "События канала";
        }

        #endregion
    }
}
