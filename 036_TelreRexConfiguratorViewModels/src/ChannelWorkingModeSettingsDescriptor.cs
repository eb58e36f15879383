using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Settings;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// A channel's recording mode in each of its server's time zones.
/// </summary>
public class ChannelWorkingModeSettingsDescriptor : SettingsDescriptorBase, IChannelWorkingModeSettingsDescriptor
{
    public VideoChannel Channel { get; }

    public ChannelWorkingModeSettingsDescriptor(VideoChannel channel)
    {
        Channel = channel ?? throw new ArgumentNullException(nameof(channel));
    }

    public IChannelWorkingMode CreateChannelRecordingSettings()
    {
        return Channel.CreateChannelRecordingSettings();
    }

    public IPropertyWatcher CreateTimeZonesSettingsWatcher()
    {
        return Channel.Server.CreateTimeZonesSettingsWatcher();
    }
}
