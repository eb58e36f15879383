using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Client.Views;

/// <summary>
/// Interaction logic for ServersSetupView.xaml
/// </summary>
public partial class ServersSetupView : Catel.Windows.Controls.UserControl
{
    public ServersSetupView()
    {
        // Builds the visual tree from the XAML before any element can be used.
        InitializeComponent();
    }
}
