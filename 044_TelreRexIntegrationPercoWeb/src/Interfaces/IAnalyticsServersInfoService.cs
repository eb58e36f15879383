/*
 * Defines fetching information for a given list of analytics servers, with problems reported
 * through a reporter and support for cancellation.
 */
using TelreRex.Integration.PercoWeb.Interfaces.Reporters;
using TelreRex.Integration.PercoWeb.Models;

namespace TelreRex.Integration.PercoWeb.Interfaces;

public interface IAnalyticsServersInfoService
{
    Task<IReadOnlyList<AnalyticsServerInfo>> GetAnalyticsServersInfoAsync(
        IReadOnlyList<AnalyticsServer> analyticsServers,
        IGetAnalyticsServersInfoReporter getAnalyticsServersInfoReporter,
        CancellationToken cancellationToken);
}
