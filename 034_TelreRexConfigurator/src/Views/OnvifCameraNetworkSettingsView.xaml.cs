namespace TelreRex.Configurator.Views;

/// <summary>
/// The camera's network settings over ONVIF.
/// </summary>
public partial class OnvifCameraNetworkSettingsView
{
    public OnvifCameraNetworkSettingsView() => InitializeComponent();
}
