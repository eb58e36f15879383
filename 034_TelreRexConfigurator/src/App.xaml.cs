using System.Windows;
using System.Windows.Media.Imaging;
using Catel.IoC;
using Catel.MVVM;
using Catel.Services;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.AppHosting;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Configurator.SDK.Services;
using TelreRex.Configurator.Services;
using TelreRex.Configurator.UiServices;
using TelreRex.Configurator.ViewModels;
using TelreRex.Configurator.Views;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.Play.Libav;
using TelreRex.Play.Rendering;
using TelreRex.Play.Video;

namespace TelreRex.Configurator;

/// <summary>
/// The configurator's start: registers the services, asks for the session password in
/// <see cref="LoginToSessionWindow"/>, then shows <see cref="MainWindow"/>; closing it ends the program.
/// </summary>
public partial class App : Application, IApp, IAppTerminator
{
    private readonly IServiceLocator _serviceLocator = ServiceLocator.Default;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        Initialize();
        ((IApp)this).Run();
    }

    protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
    {
        e.Cancel = !((IAppTerminator)this).Shutdown(AppExitCode.SessionEnding);
        base.OnSessionEnding(e);
    }

    public void Initialize()
    {
        _serviceLocator.RegisterInstance(new AppInfo(Branding.Configurator.AppName, Branding.CompanyName));
        _serviceLocator.RegisterInstance<IAppTerminator>(this);
        new AppModule().RegisterServices();
        _serviceLocator.RegisterType<IDialogService, MaterialDesignUiVisualizerService>();
        _serviceLocator.RegisterType<IShortcutService, ShortcutService>();
        _serviceLocator.RegisterType<IFullscreenVideoService, FullscreenVideoService>();
        _serviceLocator.RegisterType<ITraceSystem, TraceSystem>();
        _serviceLocator.RegisterType<IExceptionWatcher, UiExceptionWatcher>();
        // The players of VideoPlayerViewModel: a decoder and a renderer onto this dispatcher each.
        _serviceLocator.RegisterType<IDecoderService<Bgra>, DecoderService>(RegistrationType.Transient);
        _serviceLocator.RegisterType<IFrameRenderer<BitmapSource>>(
            (_, _) => new DispatcherRenderer(Dispatcher, new VideoStatisticAccumulator(), false), registrationType: RegistrationType.Transient);

        var languageService = _serviceLocator.ResolveType<ILanguageService>();
        languageService.RegisterLanguageSource(new LanguageResourceSource("TelreRex.Configurator", "TelreRex.Configurator.Properties", "Resources"));
        Localization.Initialize(languageService);

        _serviceLocator.ResolveType<IExceptionWatcher>().Initialize();
    }

    /// <summary>
    /// The login window closes when its view model closes; without a successful authorization the
    /// program ends with <see cref="AppExitCode.NotAuthorized"/>.
    /// </summary>
    void IApp.Run()
    {
        var viewModelFactory = _serviceLocator.ResolveType<IViewModelFactory>();

        new LoginToSessionWindow { DataContext = viewModelFactory.CreateViewModel<LoginToSessionViewModel>() }.ShowDialog();
        if (!_serviceLocator.ResolveType<ISessionAuthorizationService>().IsAuthorized)
        {
            Shutdown(AppExitCode.NotAuthorized);
            return;
        }

        // Creates the servers and, before they connect, the observer that moves each one to the address it reports.
        var videoServers = _serviceLocator.ResolveType<IServersProvider<IVideoServer>>();
        _serviceLocator.ResolveType<IVideoServerConnectionPointChangingObserver>().ConnectionPointChanged += (_, args) => videoServers.ChangeConnectionPoint(args.Server, args.NewHost, args.NewPort);
        MainWindow = new MainWindow { DataContext = viewModelFactory.CreateViewModel<MainWindowViewModel>() };
        MainWindow.Closed += (_, _) => ((IAppTerminator)this).Shutdown(AppExitCode.UserRequest);
        MainWindow.Show();
    }

    public AppExitCode OnShutdowning(AppExitCode appExitCode, out bool canShutdown)
    {
        canShutdown = true;
        return appExitCode;
    }

    public void Shutdown(AppExitCode appExitCode)
    {
        Shutdown(appExitCode.ExitCode);
    }

    bool IAppTerminator.Shutdown(AppExitCode appExitCode)
    {
        appExitCode = OnShutdowning(appExitCode, out var canShutdown);
        if (canShutdown)
        {
            Shutdown(appExitCode);
        }

        return canShutdown;
    }

    /// <summary>
    /// Ends the process at once: a crash may come from any thread, where the dispatcher's orderly
    /// shutdown cannot run.
    /// </summary>
    void IAppTerminator.Crash(AppExitCode appExitCode)
    {
        Environment.Exit(appExitCode.ExitCode);
    }
}
