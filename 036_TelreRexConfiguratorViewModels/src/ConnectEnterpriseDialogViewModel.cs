using Catel.Data;
using Catel.MVVM;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Edits the enterprise server's address and credentials and whether the link opens at start; the
/// dialog closes with true to connect, false to cancel. The caller reads the fields back.
/// </summary>
public class ConnectEnterpriseDialogViewModel : ViewModelBase, IDialogViewModel
{
    public static readonly PropertyData HostProperty = RegisterProperty<ConnectEnterpriseDialogViewModel, string>(x => x.Host);
    public static readonly PropertyData PortProperty = RegisterProperty<ConnectEnterpriseDialogViewModel, int>(x => x.Port);
    public static readonly PropertyData LoginProperty = RegisterProperty<ConnectEnterpriseDialogViewModel, string>(x => x.Login);
    public static readonly PropertyData PasswordProperty = RegisterProperty<ConnectEnterpriseDialogViewModel, string>(x => x.Password);
    public static readonly PropertyData ConnectOnStartProperty = RegisterProperty<ConnectEnterpriseDialogViewModel, bool>(x => x.ConnectOnStart);

    public string Host
    {
        get => GetValue<string>(HostProperty);
        set => SetValue(HostProperty, value);
    }

    public int Port
    {
        get => GetValue<int>(PortProperty);
        set => SetValue(PortProperty, value);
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

    public bool ConnectOnStart
    {
        get => GetValue<bool>(ConnectOnStartProperty);
        set => SetValue(ConnectOnStartProperty, value);
    }

    public Command OkCommand { get; }

    public Command CancelCommand { get; }

    public Action<object> CloseDialog { get; set; }

    public ConnectEnterpriseDialogViewModel()
    {
        OkCommand = new Command(() => CloseDialog?.Invoke(true), () => !string.IsNullOrWhiteSpace(Host));
        CancelCommand = new Command(() => CloseDialog?.Invoke(false));
    }
}
