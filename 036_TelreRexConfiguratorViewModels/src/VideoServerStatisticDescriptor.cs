/*
 * Keeps one non-null video server private and forwards three factory calls to it: general
 * statistics, network statistics, and an observer of connected clients.
 */
using Catel.Services;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Configurator.SDK.Services;
using System;

namespace TelreRex.Configurator.ViewModels;

public class VideoServerStatisticDescriptor : SettingsDescriptorBase
{
    private VideoServer Server { get; }

    public VideoServerStatisticDescriptor(VideoServer server)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
    }

    public VideoServerStatistic CreateStatistic()
    {
        return Server.CreateStatistic();
    }
    
    public VideoServerNetworkStatistic CreateNetworkStatistic()
    {
        return Server.CreateNetworkStatistic();
    }

    /// <summary>
    /// Refresh period, dispatcher service and enterprise service go to the server as given, and its
    /// observer is returned as is.
    /// </summary>
    public ConnectedClientsObserver CreateConnectedClientsObserver(TimeSpan refreshPeriod, IDispatcherService dispatcherService, 
        IEnterpriseControlService enterpriseService)
    {
        return Server.CreateConnectedClientsObserver(refreshPeriod, dispatcherService, enterpriseService);
    }
}
