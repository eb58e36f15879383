using System.Windows.Controls;

namespace TelreRex.Client.Views;

/// <summary>
/// Interaction logic for NotificationSettingsView.xaml
/// </summary>
public partial class NotificationSettingsView : Catel.Windows.Controls.UserControl
{
    public NotificationSettingsView()
    {
        // Loads the markup; nothing defined in the XAML exists before this call.
        InitializeComponent();
    }
}
