using TelreRex.Configurator.SDK.Models.Channels;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The camera's imaging page, read and written over ONVIF.
/// </summary>
public class OnvifCameraImagingSettingsDescriptor : SettingsDescriptorBase
{
    public VideoChannel Channel { get; }

    public OnvifCameraImagingSettingsDescriptor(VideoChannel channel)
    {
        Channel = channel ?? throw new ArgumentNullException(nameof(channel));
    }
}
