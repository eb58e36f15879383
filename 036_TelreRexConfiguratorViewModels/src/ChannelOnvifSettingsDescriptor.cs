using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Channels;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// A channel's settings as its camera gives them over ONVIF, read through the connection point
/// being edited.
/// </summary>
public class ChannelOnvifSettingsDescriptor : SettingsDescriptorBase
{
    public IVideoChannel Channel { get; }

    public IOnvifConnectionPointSettings ConnectionPoint { get; }

    public ChannelOnvifSettingsDescriptor(IVideoChannel channel, IOnvifConnectionPointSettings connectionPoint)
    {
        Channel = channel ?? throw new ArgumentNullException(nameof(channel));
        ConnectionPoint = connectionPoint ?? throw new ArgumentNullException(nameof(connectionPoint));
    }

    public Task<IChannelOnvifSettings> CreateOnvifSettingsAsync(Action<string> trace, CancellationToken cancellationToken)
    {
        return Channel.CreateOnvifSettingsAsync(ConnectionPoint, trace, cancellationToken);
    }
}
