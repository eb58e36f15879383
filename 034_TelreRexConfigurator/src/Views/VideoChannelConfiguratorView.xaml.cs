namespace TelreRex.Configurator.Views;

/// <summary>
/// A video channel's configurator: the pages of its settings. Its view model, <c>VideoChannelConfiguratorViewModel</c>, is made from the channel that is the data context.
/// </summary>
public partial class VideoChannelConfiguratorView
{
    public VideoChannelConfiguratorView() => InitializeComponent();
}
