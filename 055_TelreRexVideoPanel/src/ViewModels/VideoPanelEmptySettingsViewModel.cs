/*
 * Uses the base settings view model as it is, with no source-specific property, for device
 * settings that need only the shared event type, schedule, video panel and drop handling.
 */
using TelreRex.Client;
using TelreRex.Client.SDK;
using TelreRex.VideoPanel.Profile;

namespace TelreRex.VideoPanel.ViewModels
{
    public class VideoPanelEmptySettingsViewModel : VideoPanelBaseSettingsViewModel
    {
        public VideoPanelEmptySettingsViewModel(VideoPanelDeviceSettings model,
            IChannelsProvider channelsProvider, IScheduleOptions scheduleOptions,
            IVideoPanelService videoPanelService, IAnalyticsLinkService linkService)
            : base(model, channelsProvider, scheduleOptions, videoPanelService, linkService)
        {
        }
    }
}
