namespace TelreRex.Configurator.Views;

/// <summary>
/// PTZ controls of a channel: directions, zoom, focus, auto-pan, positions and the way to their
/// speed settings; shown for PtzControlsViewModel (App.xaml gives OnvifPtzControlsViewModel its own template).
/// </summary>
public partial class PtzControlsView
{
    public PtzControlsView() => InitializeComponent();
}
