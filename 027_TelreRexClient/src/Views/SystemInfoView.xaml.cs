using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Client.Views;

/// <summary>
/// Interaction logic for SystemInfoView.xaml
/// </summary>
public partial class SystemInfoView : Catel.Windows.Controls.UserControl
{
    public SystemInfoView()
    {
        // Loads the markup first; named elements stay null until this call has run.
        InitializeComponent();
    }
}
