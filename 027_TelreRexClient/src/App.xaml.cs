/*
 * Starts and stops the WPF client. The constructor creates tracing and a composite command
 * listener, parses the command line and takes a single-instance guard. If the guard throws, it
 * forwards a message to the running copy and exits with code 1. OnStartup then runs a fixed
 * sequence: preload assemblies, localization, language globals, command listening, the Catel
 * service-locator build, Catel control defaults, data templates, and finally AppLogic.Start. The
 * trace system, logger, parsed arguments, AppInformation and the commands executor manager are
 * created here and also registered into the service locator, so resolved services share them with
 * this class. OnExit disposes the pieces in a fixed order.
 */
using Catel.MVVM.Providers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using Catel.IoC;
using Catel.Reflection;
using Catel.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using TelreRex.Client.Commands;
using TelreRex.Client.Controls;
using TelreRex.Client.GamePad;
using TelreRex.Client.HotKey;
using TelreRex.Client.Integration;
using TelreRex.Client.Localization;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.SDK.GamePad;
using TelreRex.Client.SDK.Integration;
using TelreRex.Client.Services;
using TelreRex.Client.ViewModels;
using TelreRex.Client.ViewModels.Settings;
using TelreRex.Logging;
using TelreRex.Play.Decoding;
using TelreRex.Play.Video;
using TelreRex.UICommon;

namespace TelreRex.Client;

public partial class App : Application
{
    /// <summary>
    /// Merges the StdIn, Pipe and trace-system console listeners behind one object. It is created
    /// in the constructor, started in SetupCommandsListener and disposed first in OnExit.
    /// </summary>
    private readonly ICommandsListener _commandsListener;
    /// <summary>
    /// Built before every other field, because the logger comes from it and it must receive the
    /// activation, load and exit notifications.
    /// </summary>
    private readonly TraceSystem.TraceSystem _traceSystem;
    private readonly ILogger _appLogger;
    /// <summary>
    /// Created in the constructor but only filled by RegisterCommands at the very end of
    /// RegisterOtherServices, once every dependency a command might need has been registered.
    /// </summary>
    private readonly CommandsExecutorManager _commandsExecutorManager;
    private readonly CommandLineArguments 
        _commandLineArguments;

    /// <summary>
    /// Null only if the guard constructor throws. That path exits the process, but OnExit still
    /// disposes it with a null-conditional call.
    /// </summary>
    private readonly SingleAppInstanceGuard? _singleAppInstanceGuard;

    /// <summary>
    /// The same instance goes to the trace system here and into the service locator in
    /// RegisterPrimaryServices, so both observe one object.
    /// </summary>
    private readonly AppInformation _appInformation = new();

    public App()
    {
        // Must come first: _appLogger is read from it, and the listener below uses its console
        // listener.
        _traceSystem = new TraceSystem.TraceSystem(_appInformation);

        // The listeners are only constructed here; nothing is received until StartListen runs
        // during OnStartup.
        _commandsListener = new CompositeCommandsListener(
            new StdInCommandsListener(),
            new PipeCommandsListener(),
            _traceSystem.ConsoleCommandsListener);

        _appLogger = _traceSystem.AppLogger;

        _appLogger.Info("app starting");
        
        _commandsExecutorManager = new CommandsExecutorManager(_appLogger);

        var commandLine = Environment.CommandLine;

        _commandLineArguments = CommandLineArguments.Parse(commandLine);

        try
        {
            // For example, a launch with AfterRelogin set hands the guard a 15-second timeout, and
            // any other launch hands it TimeSpan.Zero.
            var timeout = _commandLineArguments.AfterRelogin
                    ? TimeSpan.FromSeconds(15)
                    : TimeSpan.Zero;

            _singleAppInstanceGuard = new SingleAppInstanceGuard(timeout);
        }
        catch(Exception )
        {
            // Any exception from the guard constructor is handled as "another instance owns the
            // guard": it is logged, the running copy is contacted, and this process ends.
            _appLogger.Error("single app instance guard");

            SendMessageToExistingProcess();

            // Environment.Exit ends the process from inside the constructor, so OnStartup and
            // OnExit never run for this instance.
            Environment.Exit(exitCode: 1);
        }
    }

    /// <summary>
    /// Keeps the trace system informed of focus changes before WPF raises the Activated event.
    /// </summary>
    protected override void OnActivated(EventArgs e)
    {
        _traceSystem.OnActivated();
        base.OnActivated(e);
    }

    /// <summary>
    /// Mirror of OnActivated for loss of focus.
    /// </summary>
    protected override void OnDeactivated(EventArgs e)
    {
        _traceSystem.OnDeactivated();
        base.OnDeactivated(e);
    }
    
    /// <summary>
    /// Declared async void. At the BuildContainer await, control returns to WPF, and the remaining
    /// steps continue later on the dispatcher's synchronization context. base.OnStartup, which
    /// raises the Startup event, runs only after the whole sequence has finished.
    /// </summary>
    protected override async void OnStartup(StartupEventArgs e)
    {
        // Reported explicitly because WPF raises Activated only once a window gains focus, and no
        // window exists yet.
        _traceSystem.OnActivated();
        
        _appLogger.Info("startup");

        // Preloading every assembly in the executable's directory lets the later assembly scan,
        // such as the IServiceContainer lookup in RegisterDomainServices, see types whose
        // assemblies nothing has referenced yet.
        var assemblyDirectory = typeof(App).Assembly.GetDirectory();

        AppDomain.CurrentDomain.PreloadAssemblies(assemblyDirectory);
        
        _appLogger.Info("setup localization...");
        // These steps run before BuildContainer, so the ILanguageService they resolve comes from
        // Catel's own default registrations. SetupI18N must precede SetupGlobal because
        // Language.Initialize receives the service already configured with cultures and resources.
        SetupI18N();

        _appLogger.Info("setup globals...");
        SetupGlobal();

        _appLogger.Info("setup commands listener...");
        // Listening begins before the container exists and before commands are registered at the
        // end of RegisterOtherServices.
        SetupCommandsListener();

        _appLogger.Info("build container...");

        // Awaited because authentication setup is asynchronous. Everything after this line depends
        // on the registrations it makes.
        await BuildContainer();

        _appLogger.Info("setup catel...");
        // Catel control defaults must be set before AppLogic.Start below creates any views.
        SetupCatel();

        _appLogger.Info("register templates...");
        RegisterTemplates();

        _appLogger.Info("load application...");
        // Last step, because resolving AppLogic needs the complete container.
        LoadApplication();

        _traceSystem.OnLoaded();

        base.OnStartup(e);
    }

    /// <summary>
    /// Called only from the constructor's failure path. If TryConnect fails within its 5000 timeout
    /// argument, nothing is written, and the caller still exits.
    /// </summary>
    private void SendMessageToExistingProcess()
    {
        // The sender is disposed when the method returns; the writer is disposed earlier by the
        // inner using block.
        using var sender = CommandsSender.Create();

        if (sender.TryConnect(5000, out var writer))
        {
            using (writer)
            {
                writer.Write("-show"); // отправить приказ, что бы экземпляр программы всплыл на передний план
            }
        }
    }

    /// <summary>
    /// Pairs four result view-model types with their views: frame-snapshot save success and
    /// failure, and MKV export failure and success.
    /// </summary>
    private void RegisterTemplates()
    {
        DataTemplateFactory.RegisterDataTemplate<SaveFrameSnapshotSuccessResultTemplateViewModel, Views.SaveFrameSnapshotSuccessResultTemplate>();
        DataTemplateFactory.RegisterDataTemplate<SaveFrameSnapshotFailureResultTemplateViewModel, Views.SaveFrameSnapshotFailureResultTemplate>();
        DataTemplateFactory.RegisterDataTemplate<MkvExportFailureResultTemplateViewModel, Views.MkvExportFailureResultTemplate>();
        DataTemplateFactory.RegisterDataTemplate<MkvExportSuccessResultTemplateViewModel, Views.MkvExportSuccessResultTemplate>();
    }

    /// <summary>
    /// Starts the composite listener, which then reads from all three sources.
    /// </summary>
    private void SetupCommandsListener()
    {
        _commandsListener.StartListen();
    }

    /// <summary>
    /// Hands the ILanguageService configured in SetupI18N to the static Language helper.
    /// </summary>
    private void SetupGlobal()
    {
        var language = this.GetDependencyResolver().Resolve<ILanguageService>();

        Language.Initialize(language);
    }

    /// <summary>
    /// Teardown order matters. The listener is stopped first so no command arrives while services
    /// are being disposed. The service locator is disposed next, releasing its disposable
    /// instances. The guard is released after that. The trace system, which supplies the logger,
    /// goes last so every earlier step can still log.
    /// </summary>
    protected override void OnExit(ExitEventArgs e)
    {
        _commandsListener.Dispose();
        
        ((IDisposable)this.GetServiceLocator()).Dispose();        

        _singleAppInstanceGuard?.Dispose();

        _traceSystem.OnExitApp();
        _traceSystem.Dispose();

        base.OnExit(e);
    }

    private async Task BuildContainer()
    {
        // The locator is Catel's instance attached to this Application; the same one is used by
        // SetupGlobal, LoadApplication and OnExit.
        var serviceLocator = this.GetServiceLocator();

        // для отладки
        serviceLocator.MissingType += ServiceLocator_MissingType;

        // Order is required. Authentication reads ICommonSettingsStorage, ICommandLineArguments
        // and AuthenticationServiceReporter, which the first phase registers.
        // RegisterOtherServices branches on IsTypeRegistered<IEnterpriseClientService>, which the
        // authentication phase decides.
        RegisterPrimaryServices(serviceLocator);
        await RegisterAuthenticationService(serviceLocator);
        RegisterOtherServices(serviceLocator);
    }

    private void RegisterPrimaryServices(IServiceLocator serviceLocator)
    {
        _traceSystem.RegisterServices(serviceLocator);

        // Registers the constructor-created objects as instances, so resolved services receive
        // these exact objects rather than new ones.
        serviceLocator.RegisterInstance(_appInformation);
        serviceLocator.RegisterInstance<ICommandLineArguments>(_commandLineArguments);

        serviceLocator.RegisterType<IAppEventsLog, AppEventsLog>(RegistrationType.Singleton);
        serviceLocator.RegisterType<AuthenticationServiceReporter>();
        serviceLocator.RegisterType<SettingsStorageReporter>();
        serviceLocator.RegisterType<ICommonSettingsStorage, CommonSettingsStorage>(RegistrationType.Singleton);
    }

    /// <summary>
    /// Resolves four dependencies and throws ArgumentNullException if any comes back null. It then
    /// awaits the factory and registers the outcome. With an enterprise service, that object is
    /// registered under its own type plus IEnterpriseConnectionWatcher and IBackupChannelService,
    /// with EnterpriseSecurityService for security. Without one, stub singletons and
    /// LocalSecurityService are registered instead. Either way every consumer finds the same three
    /// interfaces.
    /// </summary>
    private static async Task RegisterAuthenticationService(IServiceLocator serviceLocator)
    {
        // GetService yields null for an unregistered type, which the ?? turns into an exception
        // that aborts startup.
        var common = serviceLocator.GetService<ICommonSettingsStorage>() ??
            throw new ArgumentNullException();

        var commandLineArguments = serviceLocator.GetService<ICommandLineArguments>() ??
            throw new ArgumentNullException();

        var reporter = serviceLocator.GetService<AuthenticationServiceReporter>() ??
            throw new ArgumentNullException();

        var loggerFactory = serviceLocator.GetService<ILoggerFactory>() ??
            throw new ArgumentNullException();

        var result = await AuthenticationServiceFactory.CreateAuthenticationServiceForClient(
            common, 
            reporter, 
            loggerFactory,
            commandLineArguments
            );

        // The same authentication object is registered under two keys, so ICurrentUser resolves to
        // the identical instance.
        serviceLocator.RegisterInstance(result.AuthenticationService);
        serviceLocator.RegisterInstance<ICurrentUser>(result.AuthenticationService);

        // This decision also drives the later IsTypeRegistered<IEnterpriseClientService> checks in
        // RegisterOtherServices.
        if(result.EnterpriseClientService != null)
        {
            serviceLocator.RegisterInstance(result.EnterpriseClientService);
            serviceLocator.RegisterInstance<IEnterpriseConnectionWatcher>(result.EnterpriseClientService);
            serviceLocator.RegisterInstance<IBackupChannelService>(result.EnterpriseClientService);

            serviceLocator.RegisterType<Models.Security.ISecurityService, Models.Security.EnterpriseSecurityService>(RegistrationType.Singleton);
        }
        else
        {
            // The stubs let code that needs a connection watcher or backup channel resolve
            // normally when no enterprise service exists.
            serviceLocator.RegisterType<IEnterpriseConnectionWatcher, EnterpriseConnectionWatcherStub>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IBackupChannelService, BackupChannelServiceStub>(RegistrationType.Singleton);

            serviceLocator.RegisterType<Models.Security.ISecurityService, Models.Security.LocalSecurityService>(RegistrationType.Singleton);
        }
    }

    /// <summary>
    /// Mostly plain registrations, with a few order constraints. Plugins load before the provider
    /// factories that capture the loader. Widget plugins register their dependencies before their
    /// descriptors are frozen. Domain containers run before the IEventsOnMapFactory fallback.
    /// Commands are registered last.
    /// </summary>
    private void RegisterOtherServices(IServiceLocator serviceLocator)
    {
        ///////////////////////////
        // disposable service, должны быть созданы в начале

        serviceLocator.RegisterTypeAndInstantiate<ExceptionWatcher>();

        _appLogger.Info("loading plugins");
        // Load runs synchronously here. The loader is captured by the two provider factories
        // below, so plugin exports are queried only when those providers are first resolved.
        var loader = new PluginLoader();

        loader.Load();

        _appLogger.Info("loading services");

        // The instance created in the constructor, which is why RegisterCommands at the end of
        // this method can be called on the field directly.
        serviceLocator.RegisterInstance<ICommandsExecutorManager>(_commandsExecutorManager);

        serviceLocator.RegisterType<IAppOptions, UserProfileAppOptions>(RegistrationType.Singleton);
        serviceLocator.RegisterType<IVideoOptions, UserProfileVideoOptions>(RegistrationType.Singleton);
        serviceLocator.RegisterType<ITitleOptions, UserProfileTitleOptions>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IWindowManager, WindowManager>(RegistrationType.Singleton);
        serviceLocator.RegisterType<MahApps.Metro.Controls.IWindowPlacementSettings, CustomWindowSettings>(RegistrationType.Singleton);

        serviceLocator.RegisterType<TrayIconService>();
        serviceLocator.RegisterType<IDisplayService, DisplayService>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IDialogService, MahAppsDialogService>(RegistrationType.Singleton);

        // The factory runs on first resolution, and the Singleton registration keeps that one
        // result. Both this provider and the factory provider enumerate loader.ServerPlugins
        // independently, calling GetExport for each entry.
        serviceLocator.RegisterType<IServerDiscoveryProvider>(
            (_, _) => CreateServerDiscoveryProvider(loader, serviceLocator),
            RegistrationType.Singleton);

        serviceLocator.RegisterType<IServerFactoryProvider>(
            (_, _) => CreateServerFactoryProvider(loader, serviceLocator),
            RegistrationType.Singleton);

        serviceLocator.RegisterType<IAppEventsLogConfiguration, AppEventsLogConfiguration>(RegistrationType.Singleton);
        serviceLocator.RegisterType<AppEventsLogViewer>();

        serviceLocator.RegisterType<ServersFatalErrorsWatcher>();
        serviceLocator.RegisterType<DispatcherWatcher>();

        serviceLocator.RegisterType<ISystemInfoProvider, SystemInfoProvider>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IScheduleOptions, ScheduleOptions>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IGridControllerFactory, GridControllerFactory>(RegistrationType.Singleton);

        serviceLocator.RegisterType<ICurrentTimeService, CurrentTimeService>(RegistrationType.Singleton);

        serviceLocator.RegisterType<TelreRex.Play.Decoding.IBitmapSourceDecoder, WindowsMediaDecoder>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IWorkspaceFactory, WorkspaceFactory>(RegistrationType.Singleton);
        serviceLocator.RegisterType<IWorkspaceService, WorkspaceService>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IVideoPanelService, VideoPanelService>(RegistrationType.Singleton);

        // Transient: each resolution creates a separate decoder service.
        serviceLocator.RegisterType<Play.Video.IDecoderService<Play.Libav.Bgra>, Play.Libav.DecoderService>(RegistrationType.Transient);

        serviceLocator.RegisterType<IAlternativeUsersService, AlternativeUsersService>(RegistrationType.Singleton);
        serviceLocator.RegisterType<IServersStatesService, ServersListStorage>(RegistrationType.Singleton);
        serviceLocator.RegisterType<IServersManager, ServersManager>(RegistrationType.Singleton);
        serviceLocator.RegisterType<IServerProvider, ServerProvider>(RegistrationType.Singleton);


        // Registered only in enterprise mode. LoadApplication uses TryResolve, so the
        // non-enterprise case simply yields nothing.
        if(serviceLocator.IsTypeRegistered<IEnterpriseClientService>())
        {
            serviceLocator.RegisterType<EnterpriseWatcherForRemovedServers>();
        }

        serviceLocator.RegisterType<IChannelsProvider, ChannelsProvider>(RegistrationType.Singleton);


        serviceLocator.RegisterType<DuplicateServerConnectionsWatcher>();

        serviceLocator.RegisterType<IConnectedServersProvider, ConnectedServersProvider>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IChannelsPinsProvider, ChannelsPinsProvider>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IPCamErrorsObserver>();
        serviceLocator.RegisterType<ServersLogMessagesObserver>();

        // Transient, so each consumer gets its own tree.
        serviceLocator.RegisterType<IChannelTree, TreeObjectModel>(RegistrationType.Transient);

        serviceLocator.RegisterType<IPersonsDictionaryService, PersonsDictionaryService>(RegistrationType.Singleton);
        serviceLocator.RegisterType<SDK.IPersonGroupService, SDK.PersonGroupService>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IAnalyticsDetectorTypeFactory, AnalyticsDetectorTypeFactory>(RegistrationType.Singleton);

        serviceLocator.RegisterType<ICarsDictionaryService, CarsDictionaryService>(RegistrationType.Singleton);
        serviceLocator.RegisterType<SDK.ICarGroupService, SDK.CarGroupService>(RegistrationType.Singleton);

        serviceLocator.RegisterType<ICodeGroupsDictionaryService, CodeGroupsDictionaryService>(RegistrationType.Singleton);
        serviceLocator.RegisterType<ICodeDictionaryService, CodeDictionaryService>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IChannelGroupsDictionaryService, ChannelGroupsDictionaryService>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IAnalyticsLinkService, AnalyticsLinkService>(RegistrationType.Singleton);
        // Transient, like the channel tree above: each resolution gets a fresh provider.
        serviceLocator.RegisterType<IAnalyticsChannelProvider, AnalyticsChannelProvider>(RegistrationType.Transient);

        serviceLocator.RegisterType<IAnalyticsEventSource, AnalyticsEventSource>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IChannelPresentationWatcher, ChannelPresentationWatcher>(RegistrationType.Transient);

        serviceLocator.RegisterType<SDK.IFaceRecognitionService, FaceRecognitionService>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IPersonCheckpointEventsService, PersonCheckpointEventsService>(RegistrationType.Singleton);
        serviceLocator.RegisterType<IWagonRecognitionService, WagonRecognitionService>(RegistrationType.Singleton);
        serviceLocator.RegisterType<ICarRecognitionService, CarRecognitionService>(RegistrationType.Singleton);
        serviceLocator.RegisterType<IParkingService, ParkingService>(RegistrationType.Singleton);
        serviceLocator.RegisterType<IRepeatedPassageService, RepeatedPassageService>(RegistrationType.Singleton);
        serviceLocator.RegisterType<IChannelGroupsService, ChannelGroupsService>(RegistrationType.Singleton);
        serviceLocator.RegisterType<ICodeRecognitionService, CodeRecognitionService>(RegistrationType.Singleton);
        serviceLocator.RegisterType<ICovidVerificationService, CovidVerificationService>(RegistrationType.Singleton);

        serviceLocator.RegisterType<ICompoundEventService, CompoundEventService>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IConditionsService, ConditionsService>(RegistrationType.Singleton);
        serviceLocator.RegisterType<IConditionsDictionaryService, ConditionsDictionaryService>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IOrionEventsDispatcher, OrionEventsDispatcher>(RegistrationType.Singleton);
        serviceLocator.RegisterType<IEventSource, AppEventSource>(RegistrationType.Singleton);

        serviceLocator.RegisterType<Catel.MVVM.IAuthenticationProvider, Models.Security.AuthenticationProvider>(RegistrationType.Singleton);

        serviceLocator.RegisterType<ISyncPlayServiceFactory, SyncPlayServiceFactory>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IEventsSearchInputDataProvider, EventsSearchInputDataProvider>(RegistrationType.Transient);

        serviceLocator.RegisterType<IArchiveEventsStreamFactory, ArchiveEventsStreamFactory>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IAudioRecordingService, AudioRecordingService>(RegistrationType.Singleton);


        serviceLocator.RegisterType<IProcessManagerService, ProcessManagerService>(RegistrationType.Singleton);

        // video decoding service

        serviceLocator.RegisterType<
            TelreRex.Play.Video.IVideoStatisticAccumulator, 
            TelreRex.Play.Video.VideoStatisticAccumulator>(
            RegistrationType.Transient);

        serviceLocator.RegisterType<PtzUserPreferencesManager>();
        serviceLocator.RegisterType<IChannelDisplaySettingsService, ChannelDisplaySettingsService>(RegistrationType.Singleton);
        serviceLocator.RegisterType<IVideoModesService, VideoModesService>(RegistrationType.Singleton);

        serviceLocator.RegisterType<INotificationOptions, UserProfileNotificationOptions>(RegistrationType.Singleton);
        serviceLocator.RegisterType<INotificationService, Services.NotificationService>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IAdService, Services.AdService>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IGuaranteeConfirmationService, Services.GuaranteeConfirmationService>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IVideoCellAnalyticsModulesService, VideoCellAnalyticsModulesService>(RegistrationType.Singleton);

        serviceLocator.RegisterType<IExportStorage, ExportStorage>(RegistrationType.Singleton);
        serviceLocator.RegisterType<IImportStorage, ImportStorage>(RegistrationType.Singleton);

        // Transient factory, so each resolution builds a new DispatcherRenderer. UseSafeRender is
        // read once, at creation, and passed as a plain value; a later option change affects only
        // renderers created afterwards.
        serviceLocator.RegisterType<Play.Rendering.IFrameRenderer<System.Windows.Media.Imaging.BitmapSource>>(
            (_, _) =>
            {
                // Uses the Application's dispatcher, falling back to the dispatcher of the calling
                // thread when that property is null.
                var availableDispatcher = Dispatcher ?? 
                    Dispatcher.CurrentDispatcher;

                // The accumulator is registered Transient, so each renderer gets its own
                // accumulator.
                var videoStatisticAccumulator = serviceLocator.ResolveType<IVideoStatisticAccumulator>();

                var appOptions = serviceLocator.ResolveType<IAppOptions>();

                return new Play.Rendering.DispatcherRenderer(availableDispatcher, videoStatisticAccumulator, appOptions.UseSafeRender);
            },

            RegistrationType.Transient);

        // One descriptor listing thirteen concrete types: five glyph descriptors, three video
        // stream modes, four frame modes and the hot-key binding.
        serviceLocator.RegisterInstance(new KnownTypesDictionary([
                new KnownTypeDescriptor(
                    typeof(VideoCellGlyphDescriptor),
                    typeof(TemperatureSensorGlyphDescriptor),
                    typeof(ArchiveTemperatureSensorGlyphDescriptor),
                    typeof(InPinGlyphDescriptor),
                    typeof(OutPinGlyphDescriptor),
                    typeof(Play.Video.AutoVideoStreamMode),
                    typeof(Play.Video.MainVideoStreamMode),
                    typeof(Play.Video.SubstreamMode),
                    typeof(Play.Video.AllFramesMode),
                    typeof(Play.Video.OnlyKeyFramesMode),
                    typeof(Play.Video.SecondsPerFrameMode),
                    typeof(Play.Video.AutoFramesMode),
                    typeof(UserEventHotKeyBinding))                    
                ]));

        _appLogger.Info("loading widgets");
        // RegisterTypeAndInstantiate builds the factory now, so its WidgetPlugins can be
        // enumerated immediately.
        var registrar = serviceLocator.RegisterTypeAndInstantiate<IWidgetFactory, WidgetFactory>();

        var widgetPlugins = registrar.WidgetPlugins;

        // Each widget plugin registers its own dependencies into the same locator before the
        // widget service is defined.
        foreach(var widgetPlugin in widgetPlugins)
        {
            widgetPlugin.RegisterDependencies(serviceLocator);
        }

        // ToArray takes a snapshot; the IWidgetService factory closes over this fixed array.
        var widgetDescriptors = widgetPlugins
            .Select(p => p.Descriptor)
            .ToArray();

        serviceLocator.RegisterType<IWidgetService>((_, _) => CreateWidgetService(widgetDescriptors));

        serviceLocator.RegisterType<EventFormatter>();

        serviceLocator.RegisterType<IServerConnectorReporter, ServerConnectorReporter>();
        serviceLocator.RegisterType<IServerReporter, ServerReporter>(RegistrationType.Singleton);
        serviceLocator.RegisterType<IServerConnectorFactory, DefaultServerConnectorFactory>(RegistrationType.Singleton);
        serviceLocator.RegisterType<DataContractResolver, TypeResolver>(RegistrationType.Singleton);

        // In enterprise mode, user settings use the combined storage; otherwise the local one.
        if (serviceLocator.IsTypeRegistered<IEnterpriseClientService>())
        {
            serviceLocator.RegisterType<IUserSettingsStorage, CombinedWithEnterpriseUserSettingsStorage>(RegistrationType.Singleton);
        }
        else
        {
            serviceLocator.RegisterType<IUserSettingsStorage, UserSettingsStorage>(RegistrationType.Singleton);
        }

        serviceLocator.RegisterType<ISystemSettingsStorage, SystemSettingsStorage>(RegistrationType.Singleton);

        serviceLocator.RegisterType<Watchdog>();

        serviceLocator.RegisterType<AppLogic>();

        // IUserSession resolves through ResolveType<AppLogic>. The Singleton registration means
        // that lookup happens once and the result is reused.
        serviceLocator.RegisterType<IUserSession>((_, _) => serviceLocator.ResolveType<AppLogic>(), RegistrationType.Singleton);

        serviceLocator.RegisterType<IGamePadService, GamePadService>(RegistrationType.Singleton);
        serviceLocator.RegisterType<IJoystick, JoystickWrapper>(RegistrationType.Singleton);
        serviceLocator.RegisterType<GamePadFocusController>(); // нет интерфейса

        serviceLocator.RegisterType<IHotKeysMapService, HotKeysMapService>(RegistrationType.Singleton);
        serviceLocator.RegisterType<IHotKeysManager, HotKeysManager>(RegistrationType.Singleton);
        // Forwards to the IHotKeysManager singleton, so both interfaces reach the same manager
        // object.
        serviceLocator.RegisterType<IHotKeysCommandsProvider>((_, _) => serviceLocator.ResolveType<IHotKeysManager>(), RegistrationType.Singleton);

        serviceLocator.RegisterType<IIntegrationsManager, IntegrationsManager>(RegistrationType.Singleton);

        // Domain containers run after the core registrations, so they can depend on them. The next
        // line adds an IEventsOnMapFactory stub only when no container supplied one.
        RegisterDomainServices(serviceLocator);

        serviceLocator.RegisterTypeIfNotYetRegistered<IEventsOnMapFactory, EventsOnMapStub>();

        // после регистрации всех остальных зависимостей    
        _commandsExecutorManager.RegisterCommands(serviceLocator);
    }

    /// <summary>
    /// Finds every type implementing IServiceContainer, creates each through its parameterless
    /// constructor, and lets it register into the locator. The try/catch is per type, so an
    /// exception from one container, including a missing parameterless constructor, does not stop
    /// the rest.
    /// </summary>
    private void RegisterDomainServices(IServiceLocator serviceLocator)
    {
        var services = AssemblyHelper.GetAllImplementingInterface<IServiceContainer>();

        foreach (var service in services)
        {
            try
            {
                ((IServiceContainer)Activator.CreateInstance(service)).RegisterServices(serviceLocator);
            }
            catch (Exception)
            {
            }
        }
    }

    private void ServiceLocator_MissingType(object? sender, MissingTypeEventArgs e)
    {
    }

    /// <summary>
    /// Wraps the descriptor array captured in RegisterOtherServices.
    /// </summary>
    private static WidgetService CreateWidgetService(IReadOnlyList<WidgetDescriptor> descriptors)
    {
        return new WidgetService(descriptors);
    }

    /// <summary>
    /// Starts the application through AppLogic. The enterprise watcher is then resolved only to
    /// construct it, and its return value is discarded. In non-enterprise mode it is unregistered,
    /// and TryResolve returns nothing.
    /// </summary>
    private void LoadApplication()
    {
        var resolver = this.GetDependencyResolver();

        resolver.Resolve<AppLogic>().Start();

        resolver.TryResolve<EnterpriseWatcherForRemovedServers>();
    }

    /// <summary>
    /// Lazy sequence: each caller re-enumerates loader.ServerPlugins and calls GetExport again for
    /// every entry.
    /// </summary>
    private static IEnumerable<IServerPlugin> GetServerPlugins(PluginLoader loader)
    {
        return loader.ServerPlugins.Select(PluginLoader.GetExport);
    }

    /// <summary>
    /// Asks every server plugin for a factory bound to the given service provider, and materializes
    /// them into an array for the composite provider.
    /// </summary>
    private static IServerFactoryProvider CreateServerFactoryProvider(PluginLoader loader, IServiceProvider serviceProvider)
    {
        return new ServersFactoryProvider(GetServerPlugins(loader)
            .Select(x => x.CreateFactory(serviceProvider)).ToArray());
    }

    /// <summary>
    /// Same shape as CreateServerFactoryProvider, but collecting each plugin's discovery object.
    /// </summary>
    private static IServerDiscoveryProvider CreateServerDiscoveryProvider(PluginLoader loader, IServiceProvider serviceProvider)
    {
        return new ServerDiscoveryProvider(GetServerPlugins(loader)
            .Select(x => x.CreateDiscovery(serviceProvider)).ToArray());
    }

    /// <summary>
    /// Static Catel defaults affect only UserControls created afterwards, which is why this runs
    /// before LoadApplication. It turns off the info-bar message control search, the
    /// warning-and-error validator and parent view-model container support.
    /// </summary>
    private static void SetupCatel()
    {
        Catel.Windows.Controls.UserControl.DefaultSkipSearchingForInfoBarMessageControlValue = true;
        Catel.Windows.Controls.UserControl.DefaultCreateWarningAndErrorValidatorForViewModelValue = false;
        Catel.Windows.Controls.UserControl.DefaultSupportParentViewModelContainersValue = false;
    }

    /// <summary>
    /// Sets the preferred and fallback cultures, then registers the Properties.Resources resource
    /// set of the TelreRex.Client assembly as a lookup source for the language service.
    /// </summary>
    private void SetupI18N()
    {
        var service = this.GetDependencyResolver().Resolve<ILanguageService>();

        service.PreferredCulture = new System.Globalization.CultureInfo("ru-RU");
        service.FallbackCulture = new System.Globalization.CultureInfo("en-US");

        var source = new LanguageResourceSource("TelreRex.Client", "TelreRex.Client.Properties", "Resources");
        service.RegisterLanguageSource(source);
    }
}
