namespace TelreRex.Configurator.Views;

/// <summary>
/// Shown while the camera's ONVIF settings are read.
/// </summary>
public partial class ChannelOnvifSettingsLoadingView
{
    public ChannelOnvifSettingsLoadingView() => InitializeComponent();
}
