/*
 * Settings view model for an alarm monitor device that has no settings of its own: the constructor
 * passes the model and services unchanged to AlarmMonitorBaseSettingsViewModel and adds no
 * properties or behaviour.
 */
using Catel.MVVM;
using TelreRex.AlarmMonitor.Profile;
using TelreRex.Client;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Sound;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.AlarmMonitor.ViewModels
{
    public class AlarmMonitorEmptySettingsViewModel : AlarmMonitorBaseSettingsViewModel
    {
        public AlarmMonitorEmptySettingsViewModel(AlarmMonitorDeviceSettings model, IChannelsProvider channelsProvider,
            IScheduleOptions scheduleOptions, ISoundDescriptionManager soundDescriptionManager, IViewModelFactory viewModelFactory, IAnalyticsLinkService linkService)
            : base(model, channelsProvider, scheduleOptions, soundDescriptionManager, viewModelFactory, linkService)
        {
           
        }
    }
}
