using Catel.Data;
using Catel.MVVM;
using Catel.Runtime.Serialization;
using TelreRex.AlarmMonitor.Profile;
using TelreRex.Client;
using TelreRex.Client.Models.Sound;
using TelreRex.Client.SDK;

namespace TelreRex.AlarmMonitor.ViewModels
{
    /// <summary>
    /// Редактор правила по каналу: источник событий — выбранный канал
    /// </summary>
    [ValidateModel(typeof(AlarmMonitorBaseSettingsViewModelValidator))]
    public class AlarmMonitorChannelSettingsViewModel : AlarmMonitorBaseSettingsViewModel
    {
        public static readonly PropertyData SelectedSourceChannelProperty =
            RegisterProperty<AlarmMonitorChannelSettingsViewModel, IServerChannel>(x => x.SelectedSourceChannel);

        [ExcludeFromSerialization]
        public IServerChannel SelectedSourceChannel
        {
            get => GetValue<IServerChannel>(SelectedSourceChannelProperty);
            set => SetValue(SelectedSourceChannelProperty, value);
        }

        public AlarmMonitorChannelSettingsViewModel(AlarmMonitorChannelSettings model, IChannelsProvider channelsProvider,
            IScheduleOptions scheduleOptions, ISoundDescriptionManager soundDescriptionManager,
            IViewModelFactory viewModelFactory, IAnalyticsLinkService linkService)
            : base(model, channelsProvider, scheduleOptions, soundDescriptionManager, viewModelFactory, linkService)
        {
            SelectedSourceChannel = channelsProvider.FindAnyChannel(Model.SourceChannelMarker);
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.PropertyName == nameof(SelectedSourceChannel) && SelectedSourceChannel != null)
            {
                Model.SourceChannelMarker = SelectedSourceChannel.Marker;
                SavedSourceName = SelectedSourceChannel.Name;
            }
        }
    }
}
