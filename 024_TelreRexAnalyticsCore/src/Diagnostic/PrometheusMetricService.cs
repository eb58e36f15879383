using System.Collections.Concurrent;
using TelreRex.Analytics.Core.Types;

namespace TelreRex.Analytics.Core.Diagnostic;

/// <summary>
/// Keeps the server's gauges, each a metric name with a help text and one value per label name,
/// for an exporter to read.
/// </summary>
public sealed class PrometheusMetricService : IPrometheusMetricService
{
    private readonly ConcurrentDictionary<string, string> _help = new();
    private readonly ConcurrentDictionary<(string Metric, string Name), double> _values = new();

    public IReadOnlyDictionary<(string Metric, string Name), double> Values => _values;

    public string GetHelp(string metricName) => _help.TryGetValue(metricName, out var help) ? help : string.Empty;

    public void SetValue(string metricName, string help, string name, double value)
    {
        _help[metricName] = help;
        _values[(metricName, name)] = value;
    }

    /// <summary>
    /// One value per channel, labelled by the channel's id, for its decoding and processing rates
    /// and its health (0 fine, 1 warning, 2 failed).
    /// </summary>
    public void SetValues(ServerStatus status)
    {
        foreach (var channel in status.Channels ?? Array.Empty<ChannelStatus>())
        {
            var name = channel.AnalyticsChannelID.ToString();
            SetValue("analytics_channel_decoding_fps", "Frames decoded per second", name,
                channel.Source?.SourceStatistics?.FramesInSecond ?? 0);
            SetValue("analytics_channel_processing_fps", "Frames processed per second by the first processor", name,
                channel.Processors?.FirstOrDefault()?.ProcessedFrameRate ?? 0);
            SetValue("analytics_channel_status", "Channel health: 0 fine, 1 warning, 2 failed", name,
                (double)(channel.WorkingStatusInfo?.Status ?? WorkingStatus.Success));
        }
    }
}
