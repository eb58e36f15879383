using TelreRex.Configurator.SDK.Models.Channels;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The camera's service page (reboot), over ONVIF.
/// </summary>
public class OnvifCameraServiceDescriptor : SettingsDescriptorBase
{
    public VideoChannel Channel { get; }

    public OnvifCameraServiceDescriptor(VideoChannel channel)
    {
        Channel = channel ?? throw new ArgumentNullException(nameof(channel));
    }
}
