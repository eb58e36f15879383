using Catel.Data;
using Catel.MVVM;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Asks for a server's password; the dialog closes with it, or with null when cancelled.
/// </summary>
public class SetPasswordDialogViewModel : ViewModelBase, IDialogViewModel
{
    public static readonly PropertyData PasswordProperty = RegisterProperty<SetPasswordDialogViewModel, string>(x => x.Password);

    public string Password
    {
        get => GetValue<string>(PasswordProperty);
        set => SetValue(PasswordProperty, value);
    }

    public Command OkCommand { get; }

    public Command CancelCommand { get; }

    public Action<object> CloseDialog { get; set; }

    public SetPasswordDialogViewModel()
    {
        OkCommand = new Command(() => CloseDialog?.Invoke(Password ?? string.Empty));
        CancelCommand = new Command(() => CloseDialog?.Invoke(null));
    }
}
