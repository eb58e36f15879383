using System.Diagnostics;
using System.Windows;
using Catel.IoC;
using Catel.MVVM;
using Microsoft.Extensions.Logging;
using TelreRex.Client.GamePad;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Integration;
using TelreRex.Client.Services;
using TelreRex.Logging;
using TelreRex.UICommon;

namespace TelreRex.Client;

/// <summary>
/// The user's session, started once the container is built: the application's commands (sign in
/// again, restart signed in to the enterprise, shut down, system information), the watchers and
/// observers of the servers, the saved servers added and connected, the tray icon, a surveillance
/// window on each monitor that had one (then the new version's page and the guarantee confirmation
/// when due), the integrations, hot keys and game pad. Ending the session
/// asks the session's users first (BeforeLogout); any of them may refuse.
/// </summary>
public sealed class AppLogic : IUserSession
{
    private readonly List<IDisposable> _parts = new();
    private readonly CancellationTokenSource _lifetime = new();
    private readonly ILogger _logger;

    public AppLogic(
        IWindowManager windowManager,
        IServerProvider serverProvider,
        IServersStatesService serversStatesService,
        IServerReporter serverReporter,
        IAuthenticationService authenticationService,
        ICommandManager commandManager,
        IIntegrationsManager integrationsManager,
        IDependencyResolver dependencyResolver,
        ILoggerFactory loggerFactory)
    {
        WindowManager = (WindowManager)windowManager;
        ServerProvider = serverProvider;
        ServersStatesService = serversStatesService;
        ServerReporter = serverReporter;
        AuthenticationService = authenticationService;
        CommandManager = commandManager;
        IntegrationsManager = integrationsManager;
        DependencyResolver = dependencyResolver;
        _logger = loggerFactory.CreateLogger("AppLogic");
    }

    public event Action<RequestEndSessionArgs>? BeforeLogout;

    public event Action? AfterLogout;

    private WindowManager WindowManager { get; }
    private IServerProvider ServerProvider { get; }
    private IServersStatesService ServersStatesService { get; }
    private IServerReporter ServerReporter { get; }
    private IAuthenticationService AuthenticationService { get; }
    private ICommandManager CommandManager { get; }
    private IIntegrationsManager IntegrationsManager { get; }
    private IDependencyResolver DependencyResolver { get; }

    public void Start()
    {
        CreateCommands();

        DependencyResolver.Resolve<DispatcherWatcher>().Start();
        var watchdog = DependencyResolver.Resolve<Watchdog>();
        watchdog.Start();
        _parts.Add(watchdog);
        _parts.Add(DependencyResolver.Resolve<ServersFatalErrorsWatcher>());
        _parts.Add(DependencyResolver.Resolve<DuplicateServerConnectionsWatcher>());
        _parts.Add(DependencyResolver.Resolve<IPCamErrorsObserver>());
        _parts.Add(DependencyResolver.Resolve<ServersLogMessagesObserver>());

        // The manager connects each server that the provider holds, from now on.
        var serversManager = DependencyResolver.Resolve<IServersManager>();
        serversManager.Start();
        _parts.Add(serversManager);
        foreach (var state in ServersStatesService.ServersStates.ToArray())
        {
            ServerProvider.TryAddServerAsync(state.Marker, ServerReporter, _lifetime.Token)?.Watch($"adding server {state.Marker}");
        }

        var trayIcon = DependencyResolver.Resolve<TrayIconService>();
        trayIcon.Show();
        _parts.Add(trayIcon);

        WindowManager.LoadWindows();
        DependencyResolver.Resolve<IAdService>().ShowAsync().Watch("showing the new version's page");
        DependencyResolver.Resolve<IGuaranteeConfirmationService>().ShowAsync().Watch("asking to confirm the guarantee");

        DependencyResolver.Resolve<IHotKeysManager>();
        _parts.Add(DependencyResolver.Resolve<GamePadFocusController>());

        IntegrationsManager.InitAsync(_lifetime.Token).Watch("starting the integrations");

        // Signing in again in the sign-in window restarts the client as the new user.
        AuthenticationService.LoggedIn += OnLoggedIn;

        _logger.Info("session started");
    }

    private void CreateCommands()
    {
        CommandManager.CreateCommand(AppCommands.Relogin);
        CommandManager.RegisterAction(AppCommands.Relogin, WindowManager.ShowLoginWindow);

        CommandManager.CreateCommand(AppCommands.DirectRelogin);
        CommandManager.RegisterAction(AppCommands.DirectRelogin, () => Restart(CommandLineArguments.BuildReloginArguments(null, null)));

        CommandManager.CreateCommand(AppCommands.ReloginEnterprise);
        CommandManager.RegisterAction(AppCommands.ReloginEnterprise, () => Restart(CommandLineArguments.BuildEnterpriseLoginArguments(
            AuthenticationService.LoginName, AuthenticationService.Password, AuthenticationService.EnterpriseServerAddress!)));

        CommandManager.CreateCommand(AppCommands.Shutdown);
        CommandManager.RegisterAction(AppCommands.Shutdown, Shutdown);

        CommandManager.CreateCommand(AppCommands.SystemInfo);
        CommandManager.RegisterAction(AppCommands.SystemInfo, WindowManager.ShowSystemWindow);
    }

    private void OnLoggedIn(object? sender, EventArgs e)
    {
        if (WindowManager.IsReloginOpened)
        {
            Restart(CommandLineArguments.BuildReloginArguments(AuthenticationService.LoginName, AuthenticationService.Password));
        }
    }

    /// <summary>
    /// Ends the session and starts the client again with the arguments (the new instance waits for
    /// this one to release the single-instance guard).
    /// </summary>
    private void Restart(string arguments)
    {
        if (!TryEndSession())
        {
            return;
        }

        Process.Start(Environment.ProcessPath!, arguments);
        Application.Current.Shutdown();
    }

    private void Shutdown()
    {
        if (TryEndSession())
        {
            Application.Current.Shutdown();
        }
    }

    private bool TryEndSession()
    {
        var args = new RequestEndSessionArgs();
        BeforeLogout?.Invoke(args);
        if (args.IsCanceled)
        {
            WindowManager.CancelExit();
            WindowManager.PopMessage(string.Join(Environment.NewLine, args.Reasons));
            return false;
        }

        AfterLogout?.Invoke();
        return true;
    }

    public void Dispose()
    {
        AuthenticationService.LoggedIn -= OnLoggedIn;
        _lifetime.Cancel();
        foreach (var part in _parts)
        {
            part.Dispose();
        }

        _parts.Clear();
        _lifetime.Dispose();
    }
}
