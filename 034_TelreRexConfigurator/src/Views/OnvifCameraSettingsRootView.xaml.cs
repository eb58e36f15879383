namespace TelreRex.Configurator.Views;

/// <summary>
/// The camera's ONVIF pages: network, encoders, imaging, PTZ, service.
/// </summary>
public partial class OnvifCameraSettingsRootView
{
    public OnvifCameraSettingsRootView() => InitializeComponent();
}
