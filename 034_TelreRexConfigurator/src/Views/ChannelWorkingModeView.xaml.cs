namespace TelreRex.Configurator.Views;

/// <summary>
/// A channel's (or several channels') recording mode in each time zone of the server; the view model is made from the page's descriptor.
/// </summary>
public partial class ChannelWorkingModeView
{
    public ChannelWorkingModeView() => InitializeComponent();
}
