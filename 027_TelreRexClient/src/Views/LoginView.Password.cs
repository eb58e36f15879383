using System.Windows;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Views;

public partial class LoginView
{
    /// <summary>
    /// A password box has no bindable password: its text is handed to the view model as it changes.
    /// </summary>
    private void OnPasswordChanged(object sender, RoutedEventArgs e)
    {
        if (DataContext is LoginViewModel viewModel)
        {
            viewModel.Password = PasswordBox.Password;
        }
    }
}
