namespace TelreRex.Configurator.Views;

/// <summary>
/// The camera's encoders over ONVIF.
/// </summary>
public partial class OnvifCameraEncodersSettingsView
{
    public OnvifCameraEncodersSettingsView() => InitializeComponent();
}
