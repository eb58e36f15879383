namespace TelreRex.Configurator.Views;

/// <summary>
/// The camera's service page: reboot.
/// </summary>
public partial class OnvifCameraServiceView
{
    public OnvifCameraServiceView() => InitializeComponent();
}
