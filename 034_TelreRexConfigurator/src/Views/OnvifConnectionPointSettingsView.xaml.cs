namespace TelreRex.Configurator.Views;

/// <summary>
/// The camera's address, ports and credentials.
/// </summary>
public partial class OnvifConnectionPointSettingsView
{
    public OnvifConnectionPointSettingsView() => InitializeComponent();
}
