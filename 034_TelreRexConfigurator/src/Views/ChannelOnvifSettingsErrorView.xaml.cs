namespace TelreRex.Configurator.Views;

/// <summary>
/// Why the camera's ONVIF settings could not be read.
/// </summary>
public partial class ChannelOnvifSettingsErrorView
{
    public ChannelOnvifSettingsErrorView() => InitializeComponent();
}
