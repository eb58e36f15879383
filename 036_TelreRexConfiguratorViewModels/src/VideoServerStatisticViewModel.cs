using Catel.MVVM;
using Catel.Services;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Configurator.SDK.Services;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The statistics page of a video server: its recorder and network statistics, read every few
/// seconds while the page is open, and the clients connected to it.
/// </summary>
public class VideoServerStatisticViewModel : ViewModelBase
{
    private static readonly TimeSpan ConnectedClientsRefreshPeriod = TimeSpan.FromMilliseconds(VideoServerStatistic.UpdateStatisticPeriodMs);

    public VideoServerStatistic Statistic { get; }

    public VideoServerNetworkStatistic NetworkStatistic { get; }

    public ConnectedClientsObserver ConnectedClients { get; }

    public VideoServerStatisticViewModel(VideoServerStatisticDescriptor descriptor, IDispatcherService dispatcherService, IEnterpriseControlService enterpriseService)
    {
        ArgumentNullException.ThrowIfNull(descriptor);
        Statistic = descriptor.CreateStatistic();
        NetworkStatistic = descriptor.CreateNetworkStatistic();
        ConnectedClients = descriptor.CreateConnectedClientsObserver(ConnectedClientsRefreshPeriod, dispatcherService, enterpriseService);
    }

    protected override Task InitializeAsync()
    {
        Statistic.StartReceiving();
        NetworkStatistic.StartReceiving();
        return base.InitializeAsync();
    }

    protected override Task CloseAsync()
    {
        Statistic.Dispose();
        NetworkStatistic.Dispose();
        ConnectedClients.Dispose();
        return base.CloseAsync();
    }
}
