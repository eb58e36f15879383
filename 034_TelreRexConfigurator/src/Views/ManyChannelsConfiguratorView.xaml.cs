namespace TelreRex.Configurator.Views;

/// <summary>
/// The configurator of several channels: the pages they share. Its view model is made from the selection.
/// </summary>
public partial class ManyChannelsConfiguratorView
{
    public ManyChannelsConfiguratorView() => InitializeComponent();
}
