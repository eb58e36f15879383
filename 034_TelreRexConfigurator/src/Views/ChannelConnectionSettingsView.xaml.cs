namespace TelreRex.Configurator.Views;

/// <summary>
/// A channel's connection: the camera's address and credentials, its manual stream settings, ONVIF set-up and discovery, copy and paste; the view model is made from the page's descriptor.
/// </summary>
public partial class ChannelConnectionSettingsView
{
    public ChannelConnectionSettingsView() => InitializeComponent();
}
