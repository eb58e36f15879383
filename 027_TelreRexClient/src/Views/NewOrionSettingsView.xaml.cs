using System.Windows.Controls;

namespace TelreRex.Client.Views;

/// <summary>
/// Interaction logic for NewOrionSettingsView.xaml
/// </summary>
public partial class NewOrionSettingsView : Catel.Windows.Controls.UserControl
{
    public NewOrionSettingsView()
    {
        // Builds the visual tree from the XAML before any element can be used.
        InitializeComponent();
    }
}
