using TelreRex.Configurator.SDK.Models.Channels;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The camera's PTZ page: presets and tours over ONVIF.
/// </summary>
public class PTZSettingsDescriptor : SettingsDescriptorBase
{
    public VideoChannel Channel { get; }

    public PTZSettingsDescriptor(VideoChannel channel)
    {
        Channel = channel ?? throw new ArgumentNullException(nameof(channel));
    }
}
