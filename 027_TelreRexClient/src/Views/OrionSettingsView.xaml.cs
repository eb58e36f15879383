using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Client.Views;

/// <summary>
/// Interaction logic for OrionSettingsView.xaml
/// </summary>
public partial class OrionSettingsView : Catel.Windows.Controls.UserControl
{
    public OrionSettingsView()
    {
        // Loads the XAML; any code added later must follow this call, because named elements stay
        // null until it runs.
        InitializeComponent();
    }
}
