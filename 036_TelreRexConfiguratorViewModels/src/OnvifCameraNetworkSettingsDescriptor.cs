using TelreRex.Configurator.SDK.Models.Channels;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The camera's own network settings page, read and written over ONVIF.
/// </summary>
public class OnvifCameraNetworkSettingsDescriptor : SettingsDescriptorBase
{
    public VideoChannel Channel { get; }

    public OnvifCameraNetworkSettingsDescriptor(VideoChannel channel)
    {
        Channel = channel ?? throw new ArgumentNullException(nameof(channel));
    }
}
