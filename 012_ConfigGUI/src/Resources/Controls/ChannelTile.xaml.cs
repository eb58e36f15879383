using System.Windows.Controls;

namespace ConfigGUI.Resources.Controls;

/// <summary>
/// One channel of the server's channel list (AnalyzeSettings): its name, state, detectors and
/// options, and the channel commands of its ChannelTileViewModel. A click selects it, a
/// shift-click selects the range up to it.
/// </summary>
public partial class ChannelTile : UserControl
{
    public ChannelTile() => InitializeComponent();
}
