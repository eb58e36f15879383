using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer;

/// <summary>
/// One poll of an analytics server: its information and its channels, compared as JSON so that the
/// checker tells when anything in them changed.
/// </summary>
internal sealed class AnalyticsServerStatus(ServerInfo serverInfo, IReadOnlyList<ChannelInfo> channels)
    : JsonComparer<AnalyticsServerStatus>
{
    public ServerInfo ServerInfo { get; } = serverInfo;

    public IReadOnlyList<ChannelInfo> Channels { get; } = channels;
}
