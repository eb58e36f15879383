using System.Windows.Controls;

namespace TelreRex.Client.Views;

/// <summary>
/// Interaction logic for KeyboardSettingsView.xaml
/// </summary>
public partial class KeyboardSettingsView : Catel.Windows.Controls.UserControl
{
    public KeyboardSettingsView()
    {
        // Loads the XAML markup; named elements stay null until this call has run.
        InitializeComponent();
    }
}
