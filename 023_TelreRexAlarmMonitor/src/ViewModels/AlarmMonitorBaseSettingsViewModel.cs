using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using Catel.Data;
using Catel.MVVM;
using Catel.Runtime.Serialization;
using TelreRex.AlarmMonitor.AlarmEvents;
using TelreRex.AlarmMonitor.Profile;
using TelreRex.Client;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Sound;
using TelreRex.Client.SDK;

namespace TelreRex.AlarmMonitor.ViewModels
{
    /// <summary>
    /// Редактор правила профиля: тип события, расписание, выводимый канал, время показа и звук
    /// </summary>
    public abstract class AlarmMonitorBaseSettingsViewModel : ViewModelBase
    {
        public static readonly PropertyData ModelProperty =
            RegisterProperty<AlarmMonitorBaseSettingsViewModel, AlarmMonitorDeviceSettings>(x => x.Model);

        public static readonly PropertyData EventTypeProperty =
            RegisterProperty<AlarmMonitorBaseSettingsViewModel, IAlarmMonitorDeviceEventType>(x => x.EventType);

        public static readonly PropertyData ScheduleProperty =
            RegisterProperty<AlarmMonitorBaseSettingsViewModel, Schedule>(x => x.Schedule);

        public static readonly PropertyData SelectedOutputChannelProperty =
            RegisterProperty<AlarmMonitorBaseSettingsViewModel, IServerChannel>(x => x.SelectedOutputChannel);

        public static readonly PropertyData SavedSourceNameProperty =
            RegisterProperty<AlarmMonitorBaseSettingsViewModel, string>(x => x.SavedSourceName);

        public static readonly PropertyData SelectedSoundProperty =
            RegisterProperty<AlarmMonitorBaseSettingsViewModel, SoundDescription>(x => x.SelectedSound);

        [Model(SupportIEditableObject = false)]
        public AlarmMonitorDeviceSettings Model
        {
            get => GetValue<AlarmMonitorDeviceSettings>(ModelProperty);
            private set => SetValue(ModelProperty, value);
        }

        [ExcludeFromSerialization]
        public IAlarmMonitorDeviceEventType EventType
        {
            get => GetValue<IAlarmMonitorDeviceEventType>(EventTypeProperty);
            set => SetValue(EventTypeProperty, value);
        }

        [ExcludeFromSerialization]
        public Schedule Schedule
        {
            get => GetValue<Schedule>(ScheduleProperty);
            set => SetValue(ScheduleProperty, value);
        }

        [ExcludeFromSerialization]
        public IServerChannel SelectedOutputChannel
        {
            get => GetValue<IServerChannel>(SelectedOutputChannelProperty);
            set => SetValue(SelectedOutputChannelProperty, value);
        }

        [ExcludeFromSerialization]
        public string SavedSourceName
        {
            get => GetValue<string>(SavedSourceNameProperty);
            set => SetValue(SavedSourceNameProperty, value);
        }

        [ExcludeFromSerialization]
        public SoundDescription SelectedSound
        {
            get => GetValue<SoundDescription>(SelectedSoundProperty);
            set => SetValue(SelectedSoundProperty, value);
        }

        public IScheduleOptions ScheduleOptions { get; }

        public ReadOnlyObservableCollection<SoundDescription> Sounds { get; }

        public ListCollectionView AvailableEventTypesCollectionView { get; }

        protected IChannelsProvider ChannelsProvider { get; }

        protected IViewModelFactory ViewModelFactory { get; }

        protected AlarmMonitorBaseSettingsViewModel(AlarmMonitorDeviceSettings model, IChannelsProvider channelsProvider,
            IScheduleOptions scheduleOptions, ISoundDescriptionManager soundDescriptionManager,
            IViewModelFactory viewModelFactory, IAnalyticsLinkService linkService)
        {
            Model = model ?? throw new ArgumentNullException(nameof(model));
            ChannelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
            ScheduleOptions = scheduleOptions ?? throw new ArgumentNullException(nameof(scheduleOptions));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            Sounds = soundDescriptionManager?.SoundDescriptions ?? throw new ArgumentNullException(nameof(soundDescriptionManager));

            EventType = Model.EventType;
            Schedule = ScheduleOptions.FindSchedule(Model.ScheduleID);
            SelectedOutputChannel = ChannelsProvider.FindAnyChannel(Model.OutputChannelMarker);
            SavedSourceName = ChannelsProvider.FindAnyChannel(Model.SourceChannelMarker)?.Name;
            SelectedSound = Sounds.FirstOrDefault(x => x.SoundName == Model.SoundName);

            // The rule's own event type stands in the list in place of the new instance of its kind,
            // so the selection shows it.
            var eventTypes = (Model.GetAvailableEventTypes() ?? [])
                .Select(x => Equals(x, Model.EventType) ? Model.EventType : x)
                .ToList();
            AvailableEventTypesCollectionView = new ListCollectionView(eventTypes);
            AvailableEventTypesCollectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            DeferValidationUntilFirstSaveCall = false;
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            switch (e.PropertyName)
            {
                case nameof(EventType):
                    if (EventType == null)
                        Validate(true);
                    else if (!Equals(Model.EventType, EventType))
                        Model.EventType = EventType;
                    break;
                case nameof(Schedule) when Schedule != null:
                    Model.ScheduleID = Schedule.ScheduleID;
                    break;
                case nameof(SelectedOutputChannel) when SelectedOutputChannel != null:
                    Model.OutputChannelMarker = SelectedOutputChannel.Marker;
                    break;
                case nameof(SelectedSound):
                    Model.SoundName = SelectedSound?.SoundName;
                    break;
            }
        }
    }
}
