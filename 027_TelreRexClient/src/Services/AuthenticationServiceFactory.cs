using Catel.IoC;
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
/// for as long as the user needs.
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
            var logger = loggerFactory.CreateLogger("Authentication");
            var enterprise = await EnterpriseServiceFactory.TryCreateForClientWithJwtAuth(enterpriseConnectionInfo, reporter, logger, CancellationToken.None).ConfigureAwait(true);
            if (enterprise != null)
            {
                var signedIn = AuthenticationService.SuccessManualEnterprise(enterpriseConnectionInfo, commonSettings, enterprise.UserDescription.UserId, reporter);
                return new Result(signedIn, enterprise);
            }

            var failed = AuthenticationService.ManualEnterpriseFailed(enterpriseConnectionInfo, commonSettings, reporter);
            return new Result(await SignInAsync(failed, loggerFactory).ConfigureAwait(true), null);
        }

        if (commandLineArguments.TryGetCredentials(out var credential))
        {
            return new Result(AuthenticationService.LocalProfile(credential, commonSettings, reporter), null);
        }

        return new Result(await SignInAsync(AuthenticationService.Failed(commonSettings, reporter), loggerFactory).ConfigureAwait(true), null);
    }

    /// <summary>
    /// Shows the sign-in window until the user has signed in; closing it ends the program.
    /// </summary>
    private static async Task<IAuthenticationService> SignInAsync(IAuthenticationService authenticationService, ILoggerFactory loggerFactory)
    {
        var signedIn = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        EventHandler onLoggedIn = (_, _) => signedIn.TrySetResult();
        authenticationService.LoggedIn += onLoggedIn;

        var commandManager = ServiceLocator.Default.ResolveType<ICommandManager>();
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

        return authenticationService;
    }
}
