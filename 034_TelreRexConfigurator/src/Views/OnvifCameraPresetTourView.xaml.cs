namespace TelreRex.Configurator.Views;

/// <summary>
/// An ONVIF camera's preset tour, edited on the PTZ page.
/// </summary>
public partial class OnvifCameraPresetTourView
{
    public OnvifCameraPresetTourView() => InitializeComponent();
}
