namespace TelreRex.Configurator.Views;

/// <summary>
/// The ONVIF cameras that the server finds; one is chosen.
/// </summary>
public partial class DiscoveryOnvifCameraView
{
    public DiscoveryOnvifCameraView() => InitializeComponent();
}
