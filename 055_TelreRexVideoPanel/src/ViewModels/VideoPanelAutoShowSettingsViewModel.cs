using Catel.Data;
using Catel.MVVM;
using Catel.Runtime.Serialization;
using TelreRex.Client;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.VideoPanel.Profile;

namespace TelreRex.VideoPanel.ViewModels
{
    /// <summary>
    /// Редактор шага показа по таймеру: панель, секунды показа, расписание
    /// </summary>
    public class VideoPanelAutoShowSettingsViewModel : ViewModelBase
    {
        public static readonly PropertyData ModelProperty =
            RegisterProperty<VideoPanelAutoShowSettingsViewModel, VideoPanelAutoShowSettings>(x => x.Model);

        public static readonly PropertyData ShowSecondsProperty =
            RegisterProperty<VideoPanelAutoShowSettingsViewModel, int>(x => x.ShowSeconds);

        public static readonly PropertyData SelectedVideoPanelProperty =
            RegisterProperty<VideoPanelAutoShowSettingsViewModel, Client.SDK.VideoPanel>(x => x.SelectedVideoPanel);

        public static readonly PropertyData ScheduleProperty =
            RegisterProperty<VideoPanelAutoShowSettingsViewModel, Schedule>(x => x.Schedule);

        [Model(SupportIEditableObject = false)]
        public VideoPanelAutoShowSettings Model
        {
            get => GetValue<VideoPanelAutoShowSettings>(ModelProperty);
            private set => SetValue(ModelProperty, value);
        }

        [ViewModelToModel]
        public int ShowSeconds
        {
            get => GetValue<int>(ShowSecondsProperty);
            set => SetValue(ShowSecondsProperty, value);
        }

        [ExcludeFromSerialization]
        public Client.SDK.VideoPanel SelectedVideoPanel
        {
            get => GetValue<Client.SDK.VideoPanel>(SelectedVideoPanelProperty);
            set => SetValue(SelectedVideoPanelProperty, value);
        }

        [ExcludeFromSerialization]
        public Schedule Schedule
        {
            get => GetValue<Schedule>(ScheduleProperty);
            set => SetValue(ScheduleProperty, value);
        }

        public IScheduleOptions ScheduleOptions { get; }

        public IVideoPanelService VideoPanelService { get; }

        public VideoPanelAutoShowSettingsViewModel(VideoPanelAutoShowSettings model, IScheduleOptions scheduleOptions,
            IVideoPanelService videoPanelService)
        {
            Model = model ?? throw new ArgumentNullException(nameof(model));
            ScheduleOptions = scheduleOptions ?? throw new ArgumentNullException(nameof(scheduleOptions));
            VideoPanelService = videoPanelService ?? throw new ArgumentNullException(nameof(videoPanelService));
            SelectedVideoPanel = VideoPanelService.Find(Model.VideoPanelID);
            Schedule = ScheduleOptions.FindSchedule(Model.ScheduleID);
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.PropertyName == nameof(SelectedVideoPanel) && SelectedVideoPanel != null)
                Model.VideoPanelID = SelectedVideoPanel.ID;
            else if (e.PropertyName == nameof(Schedule) && Schedule != null)
                Model.ScheduleID = Schedule.ScheduleID;
        }
    }
}
