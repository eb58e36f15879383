using System.Windows.Controls;

namespace TelreRex.Client.Views;

/// <summary>
/// Interaction logic for OthersSettingsView.xaml
/// </summary>
public partial class OthersSettingsView : Catel.Windows.Controls.UserControl
{
    public OthersSettingsView()
    {
        // Builds the visual tree from the XAML before any element can be used.
        InitializeComponent();
    }
}
