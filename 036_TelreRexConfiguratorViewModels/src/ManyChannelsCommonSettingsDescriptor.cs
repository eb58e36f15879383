using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Models.Channels.Settings;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The common page of several channels: enabling, names and location, the connection point and
/// the manual settings, each set on every channel at once.
/// </summary>
public class ManyChannelsCommonSettingsDescriptor : SettingsDescriptorBase
{
    private readonly IReadOnlyList<VideoChannel> _channels;

    public ManyChannelsCommonSettingsDescriptor(IReadOnlyList<VideoChannel> channels)
    {
        _channels = channels ?? throw new ArgumentNullException(nameof(channels));
    }

    public ManyChannelsCommonSettings Create()
    {
        return new ManyChannelsCommonSettings(_channels);
    }

    public IOnvifConnectionPointSettings CreateOnvifConnectionSettings()
    {
        return new ManyChannelsOnvifConnetionPointSettings(_channels);
    }

    public IChannelManualSettings CreateManualSettings(ICameraModelDescriptionsService modelsDescriptions,
        IOnvifConnectionPointSettings connectionPoint, IChannelManualSettingsReporter reporter)
    {
        return new ManyChannelsManualSettings(_channels, modelsDescriptions, connectionPoint.GetCurrentFor, reporter);
    }
}
