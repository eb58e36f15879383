namespace TelreRex.Configurator.Views;

/// <summary>
/// Common settings of several servers.
/// </summary>
public partial class ManyServersCommonSettingsView
{
    public ManyServersCommonSettingsView() => InitializeComponent();
}
