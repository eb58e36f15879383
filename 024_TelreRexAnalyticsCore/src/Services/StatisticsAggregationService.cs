/*
 * Background service that every five seconds turns the diagnostic monitor's snapshot into a
 * ServerStatus and rates each channel against failure and warning rules. It publishes the result
 * to its ServerStatus and PerformanceStatus properties and to Prometheus metrics. Per-channel
 * counters for reconnects, disposed frames and dropped frames live in property bags that are kept
 * across updates and matched to channels by array position. The rules are registered once in the
 * constructor and read these bags through StatusBag.
 */
using TelreRex.Analytics.Core.MetricsExporting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Diagnostic;
using TelreRex.Analytics.Core.Helpers;
using TelreRex.Analytics.Core.Types;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IConfigurationProvider = TelreRex.Analytics.Core.Configuration.IConfigurationProvider;

namespace TelreRex.Analytics.Core.Services;

public class StatisticsAggregationService : BackgroundService, IStatisticsAggregator
{
    private const int MinLagTime = 500;
    private IDiagnosticMonitor Monitor { get; }
    private IPerformanceViewService PerformanceViewService { get; }
    private IPrometheusMetricService PrometheusMetricService { get; }
    private IConfigurationProvider ConfigurationProvider { get; }
    private ILogger<StatisticsAggregationService> Logger { get; }
    public PerformanceStatus PerformanceStatus { get; private set; }
    private static DateTime CurrentTime => DateTime.Now;
    public ServerStatus ServerStatus { get; private set; } = new() { Channels = Array.Empty<ChannelStatus>() };
    /// <summary>
    /// Holds one bag per channel index. The array is recreated only when the channel count changes,
    /// so bags carry over if channels are swapped but the count stays the same.
    /// </summary>
    private AveragePropertiesBag[] _propertiesBags = null;

    private readonly ChannelRules _channelRules = new();

    public StatisticsAggregationService(
        IDiagnosticMonitor diagnosticMonitor,
        IPerformanceViewService performanceViewService,
        ILogger<StatisticsAggregationService> logger,
        IPrometheusMetricService prometheusMetricService,
        IConfigurationProvider configurationProvider)
    {
        Monitor = diagnosticMonitor;
        this.PerformanceViewService = performanceViewService;
        PrometheusMetricService = prometheusMetricService;
        ConfigurationProvider = configurationProvider;
        Logger = logger;
        FillRules();
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        var count = ConfigurationProvider.Channels.Values.Count(x => x.IsEnabled);
        // The first update waits one second per enabled channel plus one; with three enabled
        // channels that is 4 seconds.
        var firstUpdateAfter = TimeSpan.FromSeconds(1) * (count + 1);
        var updatePeriod = TimeSpan.FromSeconds(5);

        try
        {
            await Task.Delay(firstUpdateAfter, stoppingToken);

            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    // A failing update is logged as a warning and the loop keeps its five-second
                    // rhythm; only cancellation ends it.
                    Update();
                }
                catch (Exception ex)
                {
                    Logger.LogWarning(ex, "Couldn't update statistics!");
                }

                await Task.Delay(updatePeriod, stoppingToken);
            }
        }
        catch (OperationCanceledException)
        {
            // immediate exit loop
        }
    }

    private void Update()
    {
        var diagnostic = Monitor.GetDiagnostic();
        var json = diagnostic.ToJson();
        var converter = new ServerStatusConverter();
        var status = converter.ToServerStatus(json);
        // Enrichment finishes before ServerStatus is replaced, so readers see the snapshot already
        // rated.
        Enrich(status);

        ServerStatus = status;
        PerformanceStatus = PerformanceViewService.GetStatus();
        PrometheusMetricService.SetValues(ServerStatus);
    }

    private void FillRules()
    {
        // Adds one failure rule per known error description: a channel fails when its LastError
        // contains that description.
        foreach (var statusCause in PipelineFailedDescriptions.DescriptionToStatusDictionary)
        {
            _channelRules.CreateFailed(status => status.Status.LastError.Contains(statusCause.Key), statusCause.Value);
        }


        // Any processor with zero FPS fails the channel. A null Processors list makes the
        // comparison null, which counts as false.
        _channelRules.CreateFailed(
            status => status.Status.Processors?.Count(x => x.FPS == 0) > 0, StatusCause.ZeroProcessingSpeed);


        _channelRules
            .CreateFailed(status => status.Status.Source.SourceStatistics.FramesInSecond == 0, StatusCause.ZeroDecodingSpeed);

        _channelRules.CreateFailed(status => status.Status.Source.SourceStatistics.SourceFramesInSecond == 0, StatusCause.ZeroSourceReciveSpeed);

        // A real-time lag above MinLagTime, 500 ms, only raises a warning.
        _channelRules.CreateWarning(
            status => status.Status.Source.SourceStatistics.RealTimeLag.TotalMilliseconds > MinLagTime,
            StatusCause.LargeLagTime);

        // These three counter warnings read the bag values at the current local time, so they rely
        // on Enrich having updated the bags first.
        _channelRules.CreateWarning(
            status => status.AveragePropertiesBag.ReconnectCount.GetValue(CurrentTime) > 0,
            StatusCause.HasReconnection);
        
        _channelRules.CreateWarning(
            status => status.AveragePropertiesBag.DisposedFramesCount.GetValue(CurrentTime) > 0,
            StatusCause.DecodingHasSkippedFrames);
        
        _channelRules.CreateWarning(
            status => status.AveragePropertiesBag.DroppedFrameCount.GetValue(CurrentTime) > 0,
            StatusCause.ProcessingHasSkippedFrames);
    }

    private void Enrich(ServerStatus status)
    {
        if (!ResetChangesIfNeed(status))
        {
            return;
        }

        for (var i = 0; i < status.Channels.Length; i++)
        {
            var channelStatus = status.Channels[i];
            var propertiesBag = _propertiesBags[i];

            // Channels without a source get neither counter updates nor a WorkingStatusInfo.
            if (channelStatus.Source == null)
            {
                continue;
            }

            if (propertiesBag == null)
            {
                continue;
            }

            propertiesBag.ReconnectCount.Update(channelStatus.Source.SourceStatistics.CountReconnect, CurrentTime);
            propertiesBag.DisposedFramesCount.Update(channelStatus.Source.SourceStatistics.CountDisposedFrames, CurrentTime);
            // Only the first processor's dropped frame count feeds the bag.
            if (channelStatus.Processors?.Length > 0)
                propertiesBag.DroppedFrameCount.Update(channelStatus.Processors[0].DroppedFrameCount, CurrentTime);

            channelStatus.WorkingStatusInfo = _channelRules.Check(new StatusBag(channelStatus, propertiesBag));
        }
    }

    private bool ResetChangesIfNeed(ServerStatus status)
    {
        // Null channels make Enrich stop without touching the bags.
        if (status.Channels == null)
        {
            return false;
        }

        // Example: bags for 4 channels are kept while snapshots keep reporting 4 channels. A
        // 5-channel snapshot replaces all of them with fresh bags, which drops the collected
        // history.
        if (_propertiesBags != null && status.Channels.Length == _propertiesBags.Length)
        {
            return true;
        }

        var length = status.Channels.Length;

        _propertiesBags = new AveragePropertiesBag[length];

        for (var i = 0; i < _propertiesBags.Length; i++)
        {
            _propertiesBags[i] = new AveragePropertiesBag();
        }

        return true;
    }
}
