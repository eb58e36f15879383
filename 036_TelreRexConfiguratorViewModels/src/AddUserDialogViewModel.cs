using Catel.Data;
using Catel.MVVM;
using TelreRex.Enterprise.Domain.Shared.Security;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Asks for a new user's name, password and access level, up to the highest that the server lets
/// this connection give; the dialog closes with true to add the user, false to cancel.
/// </summary>
public class AddUserDialogViewModel : ViewModelBase, IDialogViewModel
{
    public static readonly PropertyData NameProperty = RegisterProperty<AddUserDialogViewModel, string>(x => x.Name);
    public static readonly PropertyData PasswordProperty = RegisterProperty<AddUserDialogViewModel, string>(x => x.Password);
    public static readonly PropertyData AccessLevelProperty = RegisterProperty<AddUserDialogViewModel, AccessLevel>(x => x.AccessLevel);

    public string Name
    {
        get => GetValue<string>(NameProperty);
        set => SetValue(NameProperty, value);
    }

    public string Password
    {
        get => GetValue<string>(PasswordProperty);
        set => SetValue(PasswordProperty, value);
    }

    public AccessLevel AccessLevel
    {
        get => GetValue<AccessLevel>(AccessLevelProperty);
        set => SetValue(AccessLevelProperty, value);
    }

    public AccessLevel MaxUserAccessLevel { get; }

    public Command OkCommand { get; }

    public Command CancelCommand { get; }

    public Action<object> CloseDialog { get; set; }

    public AddUserDialogViewModel(AccessLevel maxUserAccessLevel)
    {
        MaxUserAccessLevel = maxUserAccessLevel;
        AccessLevel = maxUserAccessLevel;
        OkCommand = new Command(() => CloseDialog?.Invoke(true), () => !string.IsNullOrWhiteSpace(Name));
        CancelCommand = new Command(() => CloseDialog?.Invoke(false));
    }
}
