/*
 * Network settings of a video server: four adapter settings, two integration adapters with common
 * integration settings, a port, statistics, and restart and no-net flags.
 */
using TelreRex.Configurator.SDK.Models.Servers;

namespace TelreRex.Configurator.SDK.Models;

public interface INetworkSettings : ISettings
{
    VideoServerNetworkAdapterSettings PrimaryAdapter { get; }
    VideoServerNetworkAdapterSettings CameraFirstAdapter { get; }
    VideoServerNetworkAdapterSettings CameraSecondAdapter { get; }
    VideoServerNetworkAdapterSettings ClientsSecondAdapter { get; }

    VideoServerIntegrationAdapterSettings PrimaryIntegrationAdapter { get; }
    VideoServerIntegrationAdapterSettings ClientsSecondIntegrationAdapter { get; }
    VideoServerIntegrationCommonSettings IntegrationCommonSettings { get; }
    /// <summary>
    /// Port is the only settable member; the adapter objects are exposed get-only.
    /// </summary>
    uint Port { get; set; }

    VideoServerNetworkStatistic Statistic { get; }

    bool IsRestartRequired { get; }

    bool NoNet { get; }
}
