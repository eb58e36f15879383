namespace TelreRex.Configurator.Views;

/// <summary>
/// A channel's live video (fullscreen through the player), its statistics and PTZ controls; the view model is made from the page's arguments.
/// </summary>
public partial class ChannelVideoAndStatisticView
{
    public ChannelVideoAndStatisticView() => InitializeComponent();
}
