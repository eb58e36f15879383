/*
 * MahAppsWindow subclass whose constructor just runs InitializeComponent to load its XAML.
 */
using TelreRex.UICommon;

namespace TelreRex.Client.Views;

public partial class LoginWindow : MahAppsWindow
{
    public LoginWindow()
    {
        InitializeComponent();
    }
}
