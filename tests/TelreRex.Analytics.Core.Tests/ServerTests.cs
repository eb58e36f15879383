using Microsoft.Extensions.Logging.Abstractions;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Diagnostic;
using TelreRex.Analytics.Core.Protection;
using TelreRex.Analytics.Core.Services;
using TelreRex.Analytics.Core.Types;

namespace TelreRex.Analytics.Core.Tests;

/// <summary>
/// The server as the start joins it, on a machine with no dongle and no licence file.
/// </summary>
public sealed class ServerTests : IDisposable
{
    private readonly string _directory = Directory.CreateTempSubdirectory("analytics-core-").FullName;
    private readonly CollectingConsumer _consumer = new();
    private readonly ConfigurationManager _configuration;
    private readonly AnalyticsServer _server;

    public ServerTests()
    {
        var license = new CompositeLicenseManager().License;
        var path = Path.Combine(_directory, "channels.json");
        new ConfigurationManager(path, null, license, NullLogger<ConfigurationManager>.Instance)
            .TryUpdate(new ServerConfig { Channels = new Dictionary<int, Channel> { [1] = Channels.OfFrames(1000) } });

        _configuration = new ConfigurationManager(path, null, license, NullLogger<ConfigurationManager>.Instance);
        _configuration.TryLoad();
        var markers = new ChannelMarkerService();
        _server = new AnalyticsServer(_configuration, NullLoggerFactory.Instance, new AutoWiringAnalyticsFactory(_ => null),
            new VideoSourceService(markers), new MessageBus(new[] { _consumer }, NullLogger<IMessageBus>.Instance),
            new LicenseCheckingReport());
    }

    [Fact]
    public async Task Without_a_licence_the_server_processes_no_frame()
    {
        var license = _configuration.ServerInformation;
        Assert.True(license.IsDemo);
        Assert.True(license.ExpiresAt < DateTime.Now);

        _ = _server.RunAsync();
        await Task.Delay(500);

        // The channel's pipeline runs, and drops every frame of its source.
        Assert.Equal(1, _server.ActiveChannels);
        Assert.Empty(_consumer.Messages);
    }

    [Fact]
    public void A_channel_that_cannot_be_configured_leaves_the_others_running()
    {
        _ = _server.RunAsync();
        var bad = Channels.OfFrames(1000);
        bad.Source.Uri = "fiel://x";

        // The loaded configuration comes as a change after the start, as in the start's service.
        _configuration.TryUpdate(new ServerConfig
        {
            Channels = new Dictionary<int, Channel> { [1] = bad, [2] = Channels.OfFrames(1000), [3] = Channels.OfFrames(1000) },
        });

        Assert.Equal(2, _server.ActiveChannels);
        // Dispose, as at the host's stop, then stops the two (see Dispose below).
    }

    [Fact]
    public async Task Statistics_report_each_channel_and_its_health()
    {
        _ = _server.RunAsync();
        var monitor = new DiagnosticMonitor();
        monitor.Register(_server);
        var prometheus = new PrometheusMetricService();
        using var statistics = new StatisticsAggregationService(monitor, new PerformanceViewService(),
            NullLogger<StatisticsAggregationService>.Instance, prometheus, _configuration);
        await statistics.StartAsync(CancellationToken.None);

        Assert.True(await Channels.WaitAsync(() => statistics.ServerStatus.Channels.Length > 0, TimeSpan.FromSeconds(10)));
        await statistics.StopAsync(CancellationToken.None);

        var channel = Assert.Single(statistics.ServerStatus.Channels);
        Assert.Equal(1, channel.AnalyticsChannelID);
        Assert.NotNull(channel.Source);
        // The frames are dropped (no licence), so nothing is processed: the channel has failed.
        Assert.Equal(WorkingStatus.Failed, channel.WorkingStatusInfo.Status);
        Assert.Equal((double)WorkingStatus.Failed, prometheus.Values[("analytics_channel_status", "1")]);
    }

    [Fact]
    public void A_saved_configuration_loads_with_its_detectors()
    {
        var detector = Assert.Single(_configuration.Channels[1].Analytics.Detectors);
        Assert.Equal("TestEngine", Assert.IsType<TelreRex.Analytics.SDK.MotionDetectorSettings>(detector).Engine);
        Assert.Equal("testframes://1000", _configuration.GetCurrentConfigClone().Channels[1].Source.Uri);
    }

    public void Dispose()
    {
        _server.Dispose();
        Directory.Delete(_directory, true);
    }
}
