/*
 * Extends a server connection with video-specific members: its channels, network adapter and disk
 * state, and many factory methods. These return settings models, checkers, scanners, observers,
 * discovery sessions and export or import objects. Several returned types are disposable through
 * ISettings or IDisposable, so callers must release what they create.
 */
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Models.Servers.VideoServerSettings.Automation;
using TelreRex.Configurator.SDK.Services;
using TelreRex.Settings.Onvif;
using TelreRex.UICommon.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;

namespace TelreRex.Configurator.SDK.Models.Servers;

/// <summary>
/// Redeclares IDisposable and INotifyPropertyChanged, which IServer already brings in; this has no
/// effect.
/// </summary>
public interface IVideoServer : IServer, IDisposable, INotifyPropertyChanged
{
    ReadOnlyObservableCollection<IVideoChannel> VideoChannels { get; }
    EthernetAdaptersStates EthernetAdaptersStates { get; }

    IDisksInfo DiskStates { get; }

    /// <summary>
    /// Each Create method returning an ISettings type hands back a disposable object that the
    /// caller must dispose.
    /// </summary>
    INetworkSettings CreateNetworkSettings();
    /// <summary>
    /// Applies both camera adapters in one async call, with tracing and cancellation.
    /// </summary>
    Task SetCamerasNetworkAdaptersAsync(VideoServerNetworkAdapterSettings camerasFirstAdapter, VideoServerNetworkAdapterSettings camerasSecondAdapter, Action<string> trace, CancellationToken cancellationToken);

    ICommonSettings CreateCommonSettings();

    VideoServerStatistic CreateStatistic();

    ISecuritySettings CreateSecuritySettings();

    IServerTimeSettings CreateTimeSettings();

    IStorageCommonSettings CreateStorageCommonSettings();

    IUsersManagement GetUsersManagement();

    ServerTimeZonesSettings GetTimeZonesSettings();

    bool IsDiscoveredOnvifCamerasSupported { get; }

    CamerasDiscoverySettings GetCamerasDiscoverySettings();

    IOnvifCamerasDiscoveryService CreateOnvifCamerasDiscoveryService();

    /// <summary>
    /// A plain flag, separate from IServer.ServerState.
    /// </summary>
    bool IsConnected { get; }

    void Restart();

    void Reboot();

    bool HasAdditionalNetworkAdaptersForCameras { get; }

    ICamerasNetworkInterfacesChecker CreateCamerasNetworkInterfacesChecker();

    IFreeIpAddressesScanner CreateFreeIpAddressesScanner();

    void SaveSystemConfiguration();

    void SaveUserConfiguration();
    void LoadUserConfiguration();

    /// <summary>
    /// Needs a discovery service, so one from CreateOnvifCamerasDiscoveryService must exist before
    /// this is called.
    /// </summary>
    TelreRex.Services.IChangeCameraIpService CreateChangeCameraIpService(IOnvifCamerasDiscoveryService discoveryService, NetworkCredential networkCredential);

    /// <summary>
    /// Returns a bare IDisposable; updates go to the given reporter.
    /// </summary>
    IDisposable CreateNetworkAdaptersWatcher(TelreRex.EthernetAdaptersStates.IReporter reporter);

    bool IsDiskInfoSupported { get; }
    IHotSwapService GetHotSwapService();

    ISnmpSettings CreateSNMPSettings();

    /// <summary>
    /// The only async factory here, bound to the given lifetimeToken.
    /// </summary>
    Task<ServerEventsSettings> CreateServerEventsSettingsAsync(Settings.Automation.AutomationEventsSettings.IReporter reporter, CancellationToken lifetimeToken);
    VideoServerClientAdaptersNetworkSettingsObserver CreateVideoServerClientAdaptersNetworkSettingsObserver();

    /// <summary>
    /// Each discovery response is passed to the callback as a string and a Uri.
    /// </summary>
    TelreRex.Settings.Onvif.DiscoverySession CreateOnvifDiscoverySession(Action<string, Uri> onNextResponse);

    /// <summary>
    /// Export and import both work on a file path and report automation events through a separate
    /// reporter.
    /// </summary>
    Settings.ServerSettingsExport ExportConfiguration(string filePath, Settings.Automation.AutomationEventsSettings.IReporter automationReporter);
    Settings.ServerSettingsImport ImportConfiguration(string filePath, Settings.ServerSettingsImport.IReporter reporter, Settings.Automation.AutomationEventsSettings.IReporter automationReporter);

    /// <summary>
    /// Needs a refresh period, a Catel dispatcher service and the enterprise service.
    /// </summary>
    ConnectedClientsObserver CreateConnectedClientsObserver(TimeSpan refreshPeriod, Catel.Services.IDispatcherService dispatcherService, IEnterpriseControlService enterpriseService);
}
