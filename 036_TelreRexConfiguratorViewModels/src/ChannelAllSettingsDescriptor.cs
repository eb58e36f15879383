using TelreRex.Configurator.SDK.Helpers;
using TelreRex.Configurator.SDK.Models.Channels;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// A channel's main page: its video and statistics, and its connection settings. The errors of
/// the channel are kept here, so that they outlive the page's view models.
/// </summary>
public class ChannelAllSettingsDescriptor : SettingsDescriptorBase
{
    private const int ErrorsLimit = 100;

    public VideoChannel Channel { get; }

    public ChannelVideoAndStatisticViewModel.ConstructorArgs VideoAndStatistic { get; }

    public ChannelConnectionSettingsDescriptor ConnectionSettings { get; }

    public ChannelAllSettingsDescriptor(VideoChannel channel)
    {
        Channel = channel ?? throw new ArgumentNullException(nameof(channel));
        VideoAndStatistic = new ChannelVideoAndStatisticViewModel.ConstructorArgs(channel, new LimitedObservableCollection<string>(ErrorsLimit));
        ConnectionSettings = new ChannelConnectionSettingsDescriptor(channel);

        // The connection page is part of this one: it starts and stops with it.
        Restarted += (_, _) => ConnectionSettings.InvokeRestarted();
        Stopped += (_, _) => ConnectionSettings.InvokeStopped();
    }
}
