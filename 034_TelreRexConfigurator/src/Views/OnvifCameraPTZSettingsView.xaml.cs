namespace TelreRex.Configurator.Views;

/// <summary>
/// The camera's PTZ presets and tours over ONVIF.
/// </summary>
public partial class OnvifCameraPTZSettingsView
{
    public OnvifCameraPTZSettingsView() => InitializeComponent();
}
