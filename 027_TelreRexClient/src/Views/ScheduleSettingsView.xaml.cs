using System.Windows.Controls;

namespace TelreRex.Client.Views;

/// <summary>
/// Interaction logic for ScheduleSettingsView.xaml
/// </summary>
public partial class ScheduleSettingsView : Catel.Windows.Controls.UserControl
{
    public ScheduleSettingsView()
    {
        // Loads the markup; nothing defined in the XAML exists before this call.
        InitializeComponent();
    }
}
