using Catel.Data;
using Catel.MVVM;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Edits a discovered camera's new address and mask and the credentials that change it; the dialog
/// closes with true to apply, false to cancel. The caller reads the fields back.
/// </summary>
public class ChangeCameraIpDialogViewModel : ViewModelBase, IDialogViewModel
{
    public static readonly PropertyData IPProperty = RegisterProperty<ChangeCameraIpDialogViewModel, string>(x => x.IP);
    public static readonly PropertyData MaskProperty = RegisterProperty<ChangeCameraIpDialogViewModel, string>(x => x.Mask);
    public static readonly PropertyData LoginProperty = RegisterProperty<ChangeCameraIpDialogViewModel, string>(x => x.Login);
    public static readonly PropertyData PasswordProperty = RegisterProperty<ChangeCameraIpDialogViewModel, string>(x => x.Password);

    public string IP
    {
        get => GetValue<string>(IPProperty);
        set => SetValue(IPProperty, value);
    }

    public string Mask
    {
        get => GetValue<string>(MaskProperty);
        set => SetValue(MaskProperty, value);
    }

    public string Login
    {
        get => GetValue<string>(LoginProperty);
        set => SetValue(LoginProperty, value);
    }

    public string Password
    {
        get => GetValue<string>(PasswordProperty);
        set => SetValue(PasswordProperty, value);
    }

    public Command OkCommand { get; }

    public Command CancelCommand { get; }

    public Action<object> CloseDialog { get; set; }

    public ChangeCameraIpDialogViewModel()
    {
        OkCommand = new Command(() => CloseDialog?.Invoke(true));
        CancelCommand = new Command(() => CloseDialog?.Invoke(false));
    }
}
