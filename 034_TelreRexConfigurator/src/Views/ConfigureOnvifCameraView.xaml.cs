namespace TelreRex.Configurator.Views;

/// <summary>
/// The dialog that sets the channel up from its camera's ONVIF answers.
/// </summary>
public partial class ConfigureOnvifCameraView
{
    public ConfigureOnvifCameraView() => InitializeComponent();
}
