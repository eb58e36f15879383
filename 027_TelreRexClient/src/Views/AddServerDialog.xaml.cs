/*
 * Code-behind for the add-server dialog that also filters port typing to digits.
 */
using System.Text.RegularExpressions;
using System.Windows.Input;
using MahApps.Metro.Controls.Dialogs;

namespace TelreRex.Client.Views;

public partial class AddServerDialog : BaseMetroDialog
{
    public AddServerDialog()
    {
        InitializeComponent();
    }
    
    
    private void NumberValidation2TextBox(object sender, TextCompositionEventArgs e)
    {
        // Marking any text with a non-digit as handled drops it, so "7" passes and "a" does not.
        Regex regex = new("[^0-9]+");
        e.Handled = regex.IsMatch(e.Text);
    }
}
