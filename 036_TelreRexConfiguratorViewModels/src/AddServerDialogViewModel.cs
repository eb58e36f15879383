using Catel.Data;
using Catel.MVVM;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Asks for a video server's address, port and password; the dialog closes with true to add it, false
/// to cancel. The caller reads the fields back.
/// </summary>
public class AddServerDialogViewModel : ViewModelBase, IDialogViewModel
{
    public static readonly PropertyData HostProperty = RegisterProperty<AddServerDialogViewModel, string>(x => x.Host);
    public static readonly PropertyData PortProperty = RegisterProperty<AddServerDialogViewModel, uint>(x => x.Port);
    public static readonly PropertyData PasswordProperty = RegisterProperty<AddServerDialogViewModel, string>(x => x.Password);

    public string Host
    {
        get => GetValue<string>(HostProperty);
        set => SetValue(HostProperty, value);
    }

    public uint Port
    {
        get => GetValue<uint>(PortProperty);
        set => SetValue(PortProperty, value);
    }

    public string Password
    {
        get => GetValue<string>(PasswordProperty);
        set => SetValue(PasswordProperty, value);
    }

    public Command OkCommand { get; }

    public Command CancelCommand { get; }

    public Action<object> CloseDialog { get; set; }

    public AddServerDialogViewModel()
    {
        Password = SDK.Config.DefaultConstants.DefaultPassword;
        OkCommand = new Command(() => CloseDialog?.Invoke(true), () => !string.IsNullOrWhiteSpace(Host) && Port != 0);
        CancelCommand = new Command(() => CloseDialog?.Invoke(false));
    }
}
