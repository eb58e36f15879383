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
/// message bus that checks the alarm rules (code conditions), the server with its pipelines, the event store (SQLite) with its image queue and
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
        services.AddSingleton<CodeAlarmEventsChecker>();
        services.AddSingleton<CompositeAlarmEventsChecker>();

        services.AddSingleton<IFrameResultProcessor, EventConsoleLogger>();
        services.AddSingleton<IMessageBus>(sp => new AlarmCheckingMessageBus(sp.GetServices<IFrameResultProcessor>().ToArray(),
            sp.GetRequiredService<CompositeAlarmEventsChecker>(), sp.GetRequiredService<ILogger<IMessageBus>>()));
        services.AddSingleton<AnalyticsServer>();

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
