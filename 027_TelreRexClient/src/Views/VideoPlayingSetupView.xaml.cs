using System.Windows.Controls;

namespace TelreRex.Client.Views;

/// <summary>
/// Interaction logic for VideoPlayingSetupView.xaml
/// </summary>
public partial class VideoPlayingSetupView : Catel.Windows.Controls.UserControl
{
    public VideoPlayingSetupView()
    {
        // Loads the markup; nothing defined in the XAML exists before this call.
        InitializeComponent();
    }
}
