/*
 * Declares how details are fetched for a list of analytics servers and how one channel on a host
 * is checked. Each call takes a reporter for its outcomes and a cancellation token.
 */
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using TelreRex.Integrations.PercoWeb.Models;

namespace TelreRex.Integrations.PercoWeb.Interfaces;

public interface IAnalyticsServersInfoService
{
    Task<IReadOnlyList<AnalyticsServerInfo>> GetAnalyticsServersInfoAsync(
        IReadOnlyList<AnalyticsServer> analyticsServers,
        IGetAnalyticsServersInfoReporter getAnalyticsServersInfoReporter,
        CancellationToken cancellationToken);

    /// <summary>
    /// The result is a nullable bool, so callers have three cases to handle: true, false and null.
    /// Null is a separate outcome and must not be treated as false.
    /// </summary>
    Task<bool?> VerifyChannelAsync(
        string host,
        uint channelIndex,
        IVerifyAnalyticsChannelReporter verifyAnalyticsChannelReporter,
        CancellationToken cancellationToken);
}
