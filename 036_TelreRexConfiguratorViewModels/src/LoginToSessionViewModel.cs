using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.Services;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Unlocks the session with its password; the view model closes, and with it the window, once the
/// session is authorized or the user cancels. A session still on the default password opens at once.
/// </summary>
public class LoginToSessionViewModel : ViewModelBase
{
    public static readonly PropertyData PasswordProperty = RegisterProperty<LoginToSessionViewModel, string>(x => x.Password);
    public static readonly PropertyData IsPasswordWrongProperty = RegisterProperty<LoginToSessionViewModel, bool>(x => x.IsPasswordWrong);

    private readonly ISessionAuthorizationService _sessionAuthorizationService;

    public string Password
    {
        get => GetValue<string>(PasswordProperty);
        set => SetValue(PasswordProperty, value);
    }

    public bool IsPasswordWrong
    {
        get => GetValue<bool>(IsPasswordWrongProperty);
        private set => SetValue(IsPasswordWrongProperty, value);
    }

    public TaskCommand LoginCommand { get; }

    public TaskCommand CancelCommand { get; }

    public LoginToSessionViewModel(ISessionAuthorizationService sessionAuthorizationService)
    {
        _sessionAuthorizationService = sessionAuthorizationService ?? throw new ArgumentNullException(nameof(sessionAuthorizationService));
        LoginCommand = new TaskCommand(ExecuteLoginAsync);
        CancelCommand = new TaskCommand(() => CloseViewModelAsync(false));
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        if (_sessionAuthorizationService.IsDefaultPassword && _sessionAuthorizationService.TryAuthorize(string.Empty))
        {
            await CloseViewModelAsync(true);
        }
    }

    private async Task ExecuteLoginAsync()
    {
        IsPasswordWrong = !_sessionAuthorizationService.TryAuthorize(Password);
        if (!IsPasswordWrong)
        {
            await CloseViewModelAsync(true);
        }
    }
}
