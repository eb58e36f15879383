namespace TelreRex.Configurator.Views;

/// <summary>
/// The settings read from the camera over ONVIF.
/// </summary>
public partial class ChannelOnvifSettingsView
{
    public ChannelOnvifSettingsView() => InitializeComponent();
}
