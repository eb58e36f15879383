/*
 * Holds a login and password typed by the user, and ChangeUserCommand stores them with the
 * alternative users service under the given server's marker, then clears both fields. The command
 * is enabled only while both fields are non-empty, and it is re-evaluated whenever either field
 * changes.
 */
using System;
using Catel.MVVM;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels;

public class ChangeAlternativeUserViewModel : NotifyObject
{
    private string _login = string.Empty;

    public string Login
    {
        get => _login;
        set => SetProperty(ref _login, value);
    }

    private string _password = string.Empty;

    public string Password
    {
        get => _password;
        set => SetProperty(ref _password, value);
    }
    public Command<ServerInfo?> ChangeUserCommand { get; }
    private IAlternativeUsersService AlternativeUsersService { get; }

    public ChangeAlternativeUserViewModel(IAlternativeUsersService alternativeUsersService)
    {
        AlternativeUsersService = alternativeUsersService ?? throw new ArgumentNullException(nameof(alternativeUsersService));
        ChangeUserCommand = new Command<ServerInfo?>(ChangeUser, CanChangeUser);
    }

    protected override void OnPropertyChanged(string propertyName)
    {
        base.OnPropertyChanged(propertyName);
        // CanChangeUser reads only these two properties, so only their changes need to re-query
        // the command's enabled state.
        if (propertyName is nameof(Login) or nameof(Password))
        {
            ChangeUserCommand.RaiseCanExecuteChanged();
        }
    }

    private void ChangeUser(ServerInfo? serverInfo)
    {
        // The item is tracked by ServersSetupViewModel's IsEnabled handler. Setting it to false
        // removes the server from the provider, and setting it back to true starts re-adding it
        // once AddUser has stored the new credentials.
        serverInfo!.IsEnabled = false;
        AlternativeUsersService.AddUser(serverInfo.Marker, Login, Password);
        serverInfo.IsEnabled = true;
        Clear();
    }

    private bool CanChangeUser(ServerInfo? serverInfo)
    {
        if (string.IsNullOrEmpty(Login))
            return false;
        if (string.IsNullOrEmpty(Password))
            return false;
        return true;
    }

    public void Clear()
    {
        Login = Password = string.Empty;
    }
}
