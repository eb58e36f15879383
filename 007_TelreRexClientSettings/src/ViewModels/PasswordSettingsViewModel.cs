using Catel.MVVM;
using TelreRex.ClientSettings.Services;

namespace TelreRex.ClientSettings.ViewModels;

/// <summary>
/// The password of the settings: set one while there is none (Registration), change or delete it
/// after entering the current one. The accept commands of the password view models are made here.
/// </summary>
internal class PasswordSettingsViewModel : ViewModelBase
{
    public IAuthorizationService AuthorizationService { get; }

    public ChangePasswordViewModel Registration { get; } = new();

    public ChangePasswordViewModel ChangePassword { get; } = new();

    public DeletePasswordViewModel DeletePassword { get; } = new();

    public PasswordSettingsViewModel(IAuthorizationService authorizationService)
    {
        AuthorizationService = authorizationService ?? throw new ArgumentNullException(nameof(authorizationService));

        Registration.AcceptCommand = new Command(() => Register(Registration), () => IsNewPasswordConfirmed(Registration));
        ChangePassword.AcceptCommand = new Command(() => Register(ChangePassword),
            () => AuthorizationService.CheckPassword(ChangePassword.CurrentPassword) && IsNewPasswordConfirmed(ChangePassword));
        DeletePassword.AcceptCommand = new Command(ExecuteDelete, () => !string.IsNullOrEmpty(DeletePassword.CurrentPassword));
    }

    private static bool IsNewPasswordConfirmed(ChangePasswordViewModel viewModel)
        => !string.IsNullOrEmpty(viewModel.NewPassword) && viewModel.NewPassword == viewModel.NewPasswordConfirmation;

    private void Register(ChangePasswordViewModel viewModel)
    {
        AuthorizationService.RegisterPassword(viewModel.NewPassword!);
        viewModel.CurrentPassword = viewModel.NewPassword = viewModel.NewPasswordConfirmation = null;
    }

    private void ExecuteDelete()
    {
        if (!AuthorizationService.CheckPassword(DeletePassword.CurrentPassword!))
        {
            DeletePassword.IsWrongPassword = true;
            return;
        }

        AuthorizationService.DeletePassword();
        DeletePassword.CurrentPassword = null;
        DeletePassword.IsWrongPassword = false;
    }
}
