/*
 * Catel user control whose constructor only loads its XAML-defined content.
 */
using Catel.Windows.Controls;

namespace TelreRex.Client.Views;

public partial class LoginView : UserControl
{
    public LoginView()
    {
        InitializeComponent();
    }
}
