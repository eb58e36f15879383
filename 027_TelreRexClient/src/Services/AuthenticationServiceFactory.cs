using Catel.MVVM;
using Microsoft.Extensions.Logging;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.Client.Views;

namespace TelreRex.Client.Services;

/// <summary>
/// Signs the user in at the start: with the enterprise server and the user that the command line
/// names, else with the local user that it names, else through the sign-in window, which this waits
/// for as long as the user needs. An enterprise user with a password signs in by login and password,
/// one without (the sign-in window's "Auto") as the Windows user.
/// </summary>
internal static class AuthenticationServiceFactory
{
    public sealed record Result(IAuthenticationService AuthenticationService, IEnterpriseClientService? EnterpriseClientService);

    public static async Task<Result> CreateAuthenticationServiceForClient(
        ICommonSettingsStorage commonSettings,
        AuthenticationServiceReporter reporter,
        ILoggerFactory loggerFactory,
        ICommandLineArguments commandLineArguments)
    {
        if (commandLineArguments.TryGetEnterpriseConnectionInfo(out var enterpriseConnectionInfo))
        {
            return await SignInEnterpriseAsync(enterpriseConnectionInfo, commonSettings, reporter, loggerFactory).ConfigureAwait(true);
        }

        if (commandLineArguments.TryGetCredentials(out var credential))
        {
            return new Result(AuthenticationService.LocalProfile(credential, commonSettings, reporter), null);
        }

        return await SignInAsync(AuthenticationService.Failed(commonSettings, reporter), commonSettings, reporter, loggerFactory).ConfigureAwait(true);
    }

    private static async Task<Result> SignInEnterpriseAsync(EnterpriseConnectionInfo enterpriseConnectionInfo,
        ICommonSettingsStorage commonSettings, AuthenticationServiceReporter reporter, ILoggerFactory loggerFactory)
    {
        var logger = loggerFactory.CreateLogger("Authentication");
        var asWindowsUser = string.IsNullOrEmpty(enterpriseConnectionInfo.Password);
        var enterprise = asWindowsUser
            ? await EnterpriseServiceFactory.TryCreateForClientWithWindowsAuth(enterpriseConnectionInfo.ServerAddress, reporter, logger, CancellationToken.None).ConfigureAwait(true)
            : await EnterpriseServiceFactory.TryCreateForClientWithJwtAuth(enterpriseConnectionInfo, reporter, logger, CancellationToken.None).ConfigureAwait(true);
        if (enterprise != null)
        {
            var user = enterprise.UserDescription;
            var signedIn = asWindowsUser
                ? AuthenticationService.SuccessDomainEnterprise(user.UserName.Name, user.UserId, enterpriseConnectionInfo.ServerAddress)
                : AuthenticationService.SuccessManualEnterprise(enterpriseConnectionInfo, commonSettings, user.UserId, reporter);
            return new Result(signedIn, enterprise);
        }

        var failed = AuthenticationService.ManualEnterpriseFailed(enterpriseConnectionInfo, commonSettings, reporter);
        return await SignInAsync(failed, commonSettings, reporter, loggerFactory).ConfigureAwait(true);
    }

    /// <summary>
    /// Shows the sign-in window until the user has signed in; closing it ends the program. Its
    /// enterprise choice (ReloginEnterprise, which restarts the client once the session runs) signs
    /// in to the enterprise server here, and back to the window if that fails.
    /// </summary>
    private static async Task<Result> SignInAsync(IAuthenticationService authenticationService,
        ICommonSettingsStorage commonSettings, AuthenticationServiceReporter reporter, ILoggerFactory loggerFactory)
    {
        var signedIn = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        EventHandler onLoggedIn = (_, _) => signedIn.TrySetResult();
        authenticationService.LoggedIn += onLoggedIn;

        var commandManager = new CommandManager();
        commandManager.CreateCommand(AppCommands.ReloginEnterprise);
        commandManager.RegisterAction(AppCommands.ReloginEnterprise, () => signedIn.TrySetResult());
        var window = new LoginWindow { DataContext = new LoginViewModel(authenticationService, commandManager, loggerFactory) };
        EventHandler onClosed = (_, _) => { if (!signedIn.Task.IsCompleted) System.Windows.Application.Current.Shutdown(); };
        window.Closed += onClosed;
        window.Show();

        try
        {
            await signedIn.Task.ConfigureAwait(true);
        }
        finally
        {
            authenticationService.LoggedIn -= onLoggedIn;
            window.Closed -= onClosed;
            window.Close();
        }

        return !authenticationService.IsLoggedIn && EnterpriseConnectionInfo.TryCreate(authenticationService.EnterpriseServerAddress!,
                authenticationService.LoginName, authenticationService.Password!, out var enterpriseConnectionInfo)
            ? await SignInEnterpriseAsync(enterpriseConnectionInfo, commonSettings, reporter, loggerFactory).ConfigureAwait(true)
            : new Result(authenticationService, null);
    }
}
