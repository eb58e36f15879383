/*
 * Code-behind for a Catel user control whose only logic is loading its XAML-declared layout when
 * it is constructed.
 */
using System.Windows.Controls;

namespace TelreRex.Client.Views;

/// <summary>
/// Interaction logic for UserEventKeyboardSettingsView.xaml
/// </summary>
public partial class UserEventKeyboardSettingsView : Catel.Windows.Controls.UserControl
{
    public UserEventKeyboardSettingsView()
    {
        InitializeComponent();
    }
}
