using TelreRex.Configurator.SDK.Models.Channels;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Root page of a channel's camera settings read and written over ONVIF; its pages share the channel.
/// </summary>
public class OnvifCameraSettingsRootDescriptor : SettingsDescriptorBase
{
    public VideoChannel Channel { get; }

    public OnvifCameraSettingsRootDescriptor(VideoChannel channel)
    {
        Channel = channel ?? throw new ArgumentNullException(nameof(channel));
    }
}
