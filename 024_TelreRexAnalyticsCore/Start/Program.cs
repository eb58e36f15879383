using Microsoft.Extensions.Configuration;
using IConfigurationManager = TelreRex.Analytics.Core.Configuration.IConfigurationManager;
using IConfigurationProvider = TelreRex.Analytics.Core.Configuration.IConfigurationProvider;
using ConfigurationManager = TelreRex.Analytics.Core.Configuration.ConfigurationManager;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.AlarmEvents;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Diagnostic;
using TelreRex.Analytics.Core.Protection;
using TelreRex.Analytics.Core.Services;

namespace TelreRex.Analytics.Host;

/// <summary>
/// Starts the analytics server as a generic host: the licence (CompositeLicenseManager), the
/// channel configuration, the factories that find video sources and processors by name, the
/// message bus that checks the alarm rules (codes, plates, class counting, QR certificates) and records plates, parkings and
/// repeated passages, the server with its video and external events pipelines, the event store (SQLite) with its image queue and
/// retention, and the statistics.
/// </summary>
public static class Program
{
    public static async Task Main(string[] args)
    {
        // Files named in the settings (the channels, the database) lie beside the program.
        Environment.CurrentDirectory = AppContext.BaseDirectory;
        // The sources and processors are found by name among the loaded assemblies.
        System.Reflection.Assembly.Load("TelreRex.Analytics.Sources");

        var builder = Microsoft.Extensions.Hosting.Host.CreateApplicationBuilder(args);
        var options = builder.Configuration.GetSection("Analytics").Get<AnalyticsHostOptions>() ?? new AnalyticsHostOptions();
        var storage = builder.Configuration.GetSection("Storage").Get<StorageConfiguration>() ?? new StorageConfiguration();
        var licenseWatcher = builder.Configuration.GetSection("License").Get<LicenseWatcherOptions>() ?? new LicenseWatcherOptions();
        var qrVerificationServer = builder.Configuration.GetValue<Uri>("QrVerification:Server");
        var services = builder.Services;

        services.AddSingleton<LicenseCheckingReport>();
        services.AddSingleton<ILicenseManager, CompositeLicenseManager>();
        services.AddSingleton<IConfigurationManager>(sp => new ConfigurationManager(
            Path.GetFullPath(options.ConfigurationFile), storage,
            sp.GetRequiredService<ILicenseManager>().License, sp.GetRequiredService<ILogger<ConfigurationManager>>()));
        services.AddSingleton<IConfigurationProvider>(sp => sp.GetRequiredService<IConfigurationManager>());

        services.AddSingleton<IChannelMarkerService, ChannelMarkerService>();
        services.AddSingleton<IVideoSourceService, VideoSourceService>();
        services.AddSingleton<IPipelineComponentFactory>(sp => new AutoWiringAnalyticsFactory(sp.GetService));
        var connectionString = storage.Connection.ConnectionString;
        services.AddSingleton<IRepository<ChannelsGroup, ChannelsGroup>>(_ =>
            new SqliteRepository<ChannelsGroup, ChannelsGroup>(connectionString, "channels-group", g => g.Id, g => g));
        services.AddSingleton<IRepository<AlarmCodeDetailed, AlarmCode>>(_ =>
            new SqliteRepository<AlarmCodeDetailed, AlarmCode>(connectionString, "alarm-code", c => c.Id, c => c));
        services.AddSingleton<IRepository<CodeAlarmCondition, AlarmConditionDescription>>(_ =>
            new SqliteRepository<CodeAlarmCondition, AlarmConditionDescription>(connectionString, "code-alarm-condition", c => c.Id, c => c));
        services.AddSingleton<IRepository<LicensePlateCondition, AlarmConditionDescription>>(_ =>
            new SqliteRepository<LicensePlateCondition, AlarmConditionDescription>(connectionString, "license-plate-condition", c => c.Id, c => c));
        services.AddSingleton<IRepository<ClassCountingCondition, AlarmConditionDescription>>(_ =>
            new SqliteRepository<ClassCountingCondition, AlarmConditionDescription>(connectionString, "class-counting-condition", c => c.Id, c => c));
        services.AddSingleton<CodeAlarmEventsChecker>();
        services.AddSingleton<AutoAlarmEventsChecker>();
        services.AddSingleton<ClassCountingAlarmEventsChecker>();
        services.AddSingleton(sp => new CovidCertResponseService(sp.GetRequiredService<ILogger<CovidCertResponseService>>(), qrVerificationServer));
        services.AddSingleton<QrVerificationEventsChecker>();
        // Person-checkpoint sessions on their schedules, which run on the video servers' clocks
        // (the sources' ServerTimeOffsetManager).
        services.AddSingleton<IRepository<PersonCheckpointSchedule>>(_ =>
            new SqliteEntityRepository<PersonCheckpointSchedule>(connectionString, "person-checkpoint-schedule", s => s.Id));
        services.AddSingleton(_ => new SqlitePersonCheckpointRepository(connectionString));
        services.AddSingleton<IPersonCheckpointRepository>(sp => sp.GetRequiredService<SqlitePersonCheckpointRepository>());
        services.AddSingleton<IServerTimeOffsetManager, TelreRex.Analytics.Sources.ServerTimeOffsetManager>();
        services.AddSingleton<IPersonCheckpointSessionManager, PersonCheckpointSessionsManager>();
        services.AddSingleton(sp => new CompositeAlarmEventsChecker(sp.GetRequiredService<IConfigurationProvider>(),
            sp.GetRequiredService<IRepository<ChannelsGroup, ChannelsGroup>>(), sp.GetRequiredService<CodeAlarmEventsChecker>(),
            sp.GetRequiredService<ILogger<CompositeAlarmEventsChecker>>(), new IAlarmEventsChecker[]
            {
                sp.GetRequiredService<AutoAlarmEventsChecker>(), sp.GetRequiredService<ClassCountingAlarmEventsChecker>(),
                sp.GetRequiredService<QrVerificationEventsChecker>(), sp.GetRequiredService<IPersonCheckpointSessionManager>(),
            }));

        // Plates, parkings and repeated passages: the cars' part of the store, the parking and
        // repeated-passage services, and the recorder through which the bus runs them.
        services.AddSingleton(sp => new SqliteCarsDatabase(connectionString, sp.GetRequiredService<IConfigurationProvider>(),
            sp.GetRequiredService<IChannelMarkerService>()));
        services.AddSingleton<IParkingDatabase>(sp => sp.GetRequiredService<SqliteCarsDatabase>());
        services.AddSingleton<ILicensePlateRepository>(sp => sp.GetRequiredService<SqliteCarsDatabase>());
        services.AddSingleton<IRepeatedPassageRepository>(sp => sp.GetRequiredService<SqliteCarsDatabase>());
        services.AddSingleton<IParkingService, ParkingService>();
        services.AddSingleton<IRepeatedPassageService, RepeatedPassageService>();
        services.AddSingleton<CarEventsRecorder>();

        services.AddSingleton<IFrameResultProcessor, EventConsoleLogger>();
        services.AddSingleton<IMessageBus>(sp => new AlarmCheckingMessageBus(sp.GetServices<IFrameResultProcessor>().ToArray(),
            sp.GetRequiredService<CompositeAlarmEventsChecker>(), sp.GetRequiredService<ILogger<IMessageBus>>(),
            sp.GetRequiredService<CarEventsRecorder>(), sp.GetRequiredService<SqlitePersonCheckpointRepository>()));

        // External events: what a channel's event source pushes comes out of the result source
        // (TelreRex.Analytics.ExternalEventSource, found by the scheme of the channel's URI) into
        // an external events pipeline.
        services.AddSingleton<IExternalEventService, ExternalEventService>();
        services.AddSingleton<IAnalyticsEventFactory, AnalyticsEventFactory>();
        // A video server's channel (the sources' DominationEventsSourceFactory): its events through
        // the recorder's realtime connection, its camera's pictures.
        services.AddHttpClient();
        services.AddSingleton<ICameraSourceService, CameraSourceService>();
        services.AddSingleton<TelreRex.Analytics.Core.IHardwareCapabilityService, HardwareCapabilityService>();
        services.AddSingleton<IEventToDetectorMappingService, EventToDetectorMappingService>();
        services.AddSingleton<IDominationEventsTypeDictionary, TelreRex.Analytics.Sources.TelreRex.DominationEventsTypeDictionary>();
        services.AddSingleton<IDominationEventsSourceFactory, TelreRex.Analytics.Sources.TelreRex.DominationEventsSourceFactory>();
        services.AddSingleton(sp => new AnalyticsServer(sp.GetRequiredService<IConfigurationManager>(), sp.GetRequiredService<ILoggerFactory>(),
            sp.GetRequiredService<IPipelineComponentFactory>(), sp.GetRequiredService<IVideoSourceService>(), sp.GetRequiredService<IMessageBus>(),
            sp.GetRequiredService<LicenseCheckingReport>(),
            () => new ExternalEventsPipeline(sp.GetRequiredService<ILoggerFactory>(), sp.GetRequiredService<IPipelineComponentFactory>(),
                sp.GetRequiredService<IChannelMarkerService>(), sp.GetRequiredService<IConfigurationProvider>(), sp.GetRequiredService<IImagesService>()),
            licenseWatcher));

        services.AddSingleton<ProcessMetricsService>();
        services.AddSingleton<IDiagnosticMonitor>(sp =>
        {
            var monitor = new DiagnosticMonitor();
            monitor.Register(sp.GetRequiredService<ProcessMetricsService>());
            monitor.Register(sp.GetRequiredService<AnalyticsServer>());
            return monitor;
        });
        services.AddSingleton<IPerformanceViewService, PerformanceViewService>();
        services.AddSingleton<IPrometheusMetricService, PrometheusMetricService>();

        services.AddSingleton(_ => new SqliteStorageService(storage.Connection));
        services.AddSingleton<IStorageService>(sp => sp.GetRequiredService<SqliteStorageService>());
        services.AddSingleton<IImagesRepository>(sp => sp.GetRequiredService<SqliteStorageService>());
        services.AddSingleton<IImagesService, ImagesService>();
        services.AddHostedService<OutDatesCollector>();

        services.AddHostedService<ExternalLibraryLoader>();
        services.AddHostedService<AnalyticsServerService>();
        services.AddSingleton<StatisticsAggregationService>();
        services.AddSingleton<IStatisticsAggregator>(sp => sp.GetRequiredService<StatisticsAggregationService>());
        services.AddHostedService(sp => sp.GetRequiredService<StatisticsAggregationService>());

        await builder.Build().RunAsync();
    }
}
