namespace TelreRex.VideoPanel.Views;

public partial class VideoPanelHeaderView
{
    public VideoPanelHeaderView()
    {
        InitializeComponent();
    }
}
