namespace TelreRex.Configurator.Views;

/// <summary>
/// Configurations of several servers.
/// </summary>
public partial class ManyServerConfigurationsView
{
    public ManyServerConfigurationsView() => InitializeComponent();
}
