using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Models.Channels.Settings;
using TelreRex.Configurator.SDK.Models.Servers;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// A channel's connection page: the camera's address and credentials, and the manual stream
/// settings of its model.
/// </summary>
public class ChannelConnectionSettingsDescriptor : SettingsDescriptorBase
{
    public IVideoChannel Channel { get; }

    public IVideoServer Server => Channel.Server;

    public ChannelConnectionSettingsDescriptor(IVideoChannel channel)
    {
        Channel = channel ?? throw new ArgumentNullException(nameof(channel));
    }

    public IOnvifConnectionPointSettings CreateOnvifConnectionSettings()
    {
        return Channel.CreateOnvifConnectionSettings();
    }

    /// <summary>
    /// The manual settings read the camera's credentials from the connection point given.
    /// </summary>
    public IChannelManualSettings CreateManualSettings(ICameraModelDescriptionsService modelsDescriptions,
        IOnvifConnectionPointSettings connectionPoint, IChannelManualSettingsReporter reporter)
    {
        return Channel.CreateManualSettings(modelsDescriptions, connectionPoint.GetCurrentFor, reporter);
    }
}
