using TelreRex.Configurator.SDK.Models.Channels;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The camera's video encoders page, read and written over ONVIF.
/// </summary>
public class OnvifCameraEncodersSettingsDescriptor : SettingsDescriptorBase
{
    public VideoChannel Channel { get; }

    public OnvifCameraEncodersSettingsDescriptor(VideoChannel channel)
    {
        Channel = channel ?? throw new ArgumentNullException(nameof(channel));
    }
}
