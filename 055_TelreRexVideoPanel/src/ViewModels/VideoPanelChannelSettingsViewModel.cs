/*
 * Settings view model for rules whose source is a server channel. It adds a SelectedChannel
 * property, resolved once from the model's source marker, and keeps the model's marker and the
 * source name in step with that property.
 */
using Catel.Data;
using Catel.MVVM;
using Catel.Runtime.Serialization;
using Catel.Services;
using TelreRex.Client;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.SDK;
using TelreRex.UICommon;
using TelreRex.VideoPanel.Profile;

namespace TelreRex.VideoPanel.ViewModels
{
    /// <summary>
    /// Applies the base validator, so a missing event type is reported for this view model.
    /// </summary>
    [ValidateModel(typeof(VideoPanelBaseSettingsViewModelValidator))]
    public class VideoPanelChannelSettingsViewModel : VideoPanelBaseSettingsViewModel
    {
        public static readonly PropertyData SelectedChannelProperty = RegisterProperty<VideoPanelChannelSettingsViewModel,
            IServerChannel?>(x => x.SelectedChannel);

        [ExcludeFromSerialization]
        public IServerChannel? SelectedChannel
        {
            get { return GetValue<IServerChannel?>(SelectedChannelProperty); }
            set { SetValue(SelectedChannelProperty, value); }
        }

        public VideoPanelChannelSettingsViewModel(VideoPanelChannelSettings model,
            IChannelsProvider channelsProvider, IScheduleOptions scheduleOptions,
            IVideoPanelService videoPanelService, IAnalyticsLinkService linkService)
            : base(model, channelsProvider, scheduleOptions, videoPanelService, linkService)
        {
            // Any channel matching the stored marker is used; if none matches, SelectedChannel
            // stays null.
            SelectedChannel = channelsProvider.FindAnyChannel(Model.SourceMarker);
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(SelectedChannel))
            {
                // Clearing the channel keeps the model's last source marker but sets SourceName to
                // null.
                if (SelectedChannel != null)
                {
                    Model.SourceMarker = SelectedChannel.Marker;
                }
                SourceName = SelectedChannel?.Name;
            }
        }
    }
}
