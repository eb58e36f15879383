namespace TelreRex.Configurator.Views;

/// <summary>
/// PTZ controls of a channel: directions, zoom, focus, auto-pan, positions and the way to their
/// speed settings; shown for PtzControlsViewModel and OnvifPtzControlsViewModel alike.
/// </summary>
public partial class PtzControlsView
{
    public PtzControlsView() => InitializeComponent();
}
