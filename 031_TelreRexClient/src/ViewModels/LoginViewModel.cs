using System;
using System.Collections.Generic;
using Catel.Data;
using Catel.MVVM;
using Microsoft.Extensions.Logging;
using TelreRex.Client.Models;
using TelreRex.Client.Services;
using TelreRex.Client.Utils;
using TelreRex.ClientCore.Localization;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The sign-in form: the method (local profile, enterprise server by address, or the enterprise
    /// server of the Windows domain user), the login and password or the server's address, and
    /// whether to remember them. A local sign-in logs in at once; an enterprise one saves the data
    /// (for "Auto" the Windows user and the server that the domain names for them, no password)
    /// and has the client sign in again to the enterprise server (ReloginEnterprise).
    /// </summary>
    [ValidateModel(typeof(LoginViewModelValidator))]
    public class LoginViewModel : ViewModelBase
    {
        public static readonly PropertyData LoginProperty = RegisterProperty<LoginViewModel, string>(x => x.Login, string.Empty);
        public static readonly PropertyData PasswordProperty = RegisterProperty<LoginViewModel, string>(x => x.Password, string.Empty);
        public static readonly PropertyData EnterpriseServerAddressProperty = RegisterProperty<LoginViewModel, string>(x => x.EnterpriseServerAddress, string.Empty);
        public static readonly PropertyData SelectedAuthenticationMethodProperty =
            RegisterProperty<LoginViewModel, AuthenticationMethod>(x => x.SelectedAuthenticationMethod, AuthenticationMethod.Local);
        public static readonly PropertyData RememberAuthDataProperty = RegisterProperty<LoginViewModel, bool>(x => x.RememberAuthData, true);

        public LoginViewModel(IAuthenticationService authenticationService, ICommandManager commandManager, ILoggerFactory loggerFactory)
        {
            AuthenticationService = authenticationService ?? throw new ArgumentNullException(nameof(authenticationService));
            CommandManager = commandManager ?? throw new ArgumentNullException(nameof(commandManager));
            if (loggerFactory == null) throw new ArgumentNullException(nameof(loggerFactory));

            Logger = loggerFactory.CreateLogger<LoginViewModel>();
            AuthenticationMethods = AuthenticationMethod.DetectAvailableMethods(Logger);
            Login = AuthenticationService.LoginName ?? string.Empty;
            if (AuthenticationService.EnterpriseServerAddress != null)
            {
                EnterpriseServerAddress = AuthenticationService.EnterpriseServerAddress.ToString();
                SelectedAuthenticationMethod = AuthenticationMethod.EnterpriseManual;
            }

            LoginCommand = new Command(SignIn);
        }

        private IAuthenticationService AuthenticationService { get; }

        private ICommandManager CommandManager { get; }

        private ILogger Logger { get; }

        public IReadOnlyList<AuthenticationMethod> AuthenticationMethods { get; }

        public AuthenticationMethod SelectedAuthenticationMethod
        {
            get => GetValue<AuthenticationMethod>(SelectedAuthenticationMethodProperty);
            set => SetValue(SelectedAuthenticationMethodProperty, value);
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

        public string EnterpriseServerAddress
        {
            get => GetValue<string>(EnterpriseServerAddressProperty);
            set => SetValue(EnterpriseServerAddressProperty, value);
        }

        public bool RememberAuthData
        {
            get => GetValue<bool>(RememberAuthDataProperty);
            set => SetValue(RememberAuthDataProperty, value);
        }

        public Command LoginCommand { get; }

        private void SignIn()
        {
            Validate(true);
            if (HasErrors)
                return;

            var method = SelectedAuthenticationMethod;
            if (method == AuthenticationMethod.EnterpriseManual)
            {
                AuthenticationService.LoginManualEnterprise(Login, Password, new Uri(EnterpriseServerAddress), RememberAuthData);
                CommandManager.ExecuteCommand(AppCommands.ReloginEnterprise);
            }
            else if (method == AuthenticationMethod.EnterpriseAuto)
            {
                if (WorkingWithActiveDirectory.TryGetEnterpriseServerAddress(Environment.UserName, new WorkingWithActiveDirectoryReporter(Logger), out var address))
                {
                    AuthenticationService.LoginManualEnterprise(Environment.UserName, null, address, false);
                    CommandManager.ExecuteCommand(AppCommands.ReloginEnterprise);
                }
            }
            else
            {
                AuthenticationService.LoginLocalProfile(Login, Password, RememberAuthData);
            }
        }
    }
}
