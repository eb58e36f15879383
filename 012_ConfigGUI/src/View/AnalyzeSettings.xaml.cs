using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// The server's channel list (AnalyzeSettingsViewModel): the view model puts a ChannelTile per
/// channel into ChannelsContainer.
/// </summary>
public partial class AnalyzeSettings : UserControl
{
    public AnalyzeSettings() => InitializeComponent();
}
