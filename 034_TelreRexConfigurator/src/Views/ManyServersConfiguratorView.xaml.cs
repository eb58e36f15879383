namespace TelreRex.Configurator.Views;

/// <summary>
/// The configurator of several servers: the pages they share. Its view model is made from the selection.
/// </summary>
public partial class ManyServersConfiguratorView
{
    public ManyServersConfiguratorView() => InitializeComponent();
}
