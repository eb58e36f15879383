namespace TelreRex.Configurator.Views;

/// <summary>
/// The camera's imaging settings over ONVIF, with its video.
/// </summary>
public partial class OnvifCameraImagingSettingsView
{
    public OnvifCameraImagingSettingsView() => InitializeComponent();
}
