/*
 * Mirrors the network adapter figures of one TelreRexServerSettings object into notifying
 * properties with private setters. It regroups the numbered Eth and IP fields into a primary
 * adapter, two camera adapters and a second clients adapter. The constructor copies the current
 * values and subscribes to the settings' PropertyChanged, whose handler refreshes the property
 * that matches each changed name. A timer, idle until StartReceiving, asks the settings to query
 * network statistics every five seconds. Dispose alone unsubscribes and stops the timer, so an
 * undisposed instance keeps receiving updates.
 */
using System;
using System.Threading;

namespace TelreRex.Configurator.SDK.Models.Servers;

public class VideoServerNetworkStatistic : NotifyObject, IDisposable
{
    private int _primaryAdapterMaxSpeedMbps;
    private int _primaryAdapterInSpeedKbS;
    private int _primaryAdapterOutSpeedKbS;
    private int _camerasFirstAdapterMaxSpeedMbps;
    private int _camerasFirstAdapterInSpeedKbS;
    private int _camerasSecondAdapterMaxSpeedMbps;
    private int _camerasSecondAdapterInSpeedKbS;
    private int _camerasSecondAdapterOutSpeedKbS;
    private int _clientsSecondAdapterMaxSpeedMbps;
    private int _clientsSecondAdapterOutSpeedKbS;
    /// <summary>
    /// Each host flag is true only when the settings report that adapter present and its IP string
    /// is not blank. The host 2 flag decides where Eth1 input speed goes, and the Eth3 output
    /// routing applies the same test to adapter 4.
    /// </summary>
    private bool _isHost2ExistAndEnabled;
    private bool _isHost3ExistAndEnabled;
    private bool _isHost4ExistAndEnabled;
    private string _primaryAdapterMac;
    private string _primaryAdapterIp;
    private string _primaryAdapterMask;
    private string _camerasFirstAdapterMac;
    private string _camerasFirstAdapterIp;
    private string _camerasFirstAdapterMask;
    private string _camerasSecondAdapterMac;
    private string _camerasSecondAdapterIp;
    private string _camerasSecondAdapterMask;
    private string _clientsSecondAdapterMac;
    private string _clientsSecondAdapterIp;
    private string _clientsSecondAdapterMask;
    private string _primaryAdapterGateway;
    private string _camerasFirstAdapterGateway;
    private string _camerasSecondAdapterGateway;
    private string _clientsSecondAdapterGateway;
    /// <summary>
    /// Its callbacks run on thread-pool threads, so ReceiveStatisticInstantly runs there when the
    /// timer calls it.
    /// </summary>
    private readonly Timer _updateStatisticTimer;
    /// <summary>
    /// Holds 0 until Dispose first runs, then 1. It is changed only through Interlocked.Exchange,
    /// so concurrent Dispose calls perform the cleanup once.
    /// </summary>
    private int _disposed;

    public int PrimaryAdapterMaxSpeedMbps
    {
        get => _primaryAdapterMaxSpeedMbps;
        private set => SetProperty(ref _primaryAdapterMaxSpeedMbps, value);
    }

    public int PrimaryAdapterInSpeedKbS
    {
        get => _primaryAdapterInSpeedKbS;
        private set => SetProperty(ref _primaryAdapterInSpeedKbS, value);
    }

    public int PrimaryAdapterOutSpeedKbS
    {
        get => _primaryAdapterOutSpeedKbS;
        private set => SetProperty(ref _primaryAdapterOutSpeedKbS, value);
    }

    public int CamerasFirstAdapterMaxSpeedMbps
    {
        get => _camerasFirstAdapterMaxSpeedMbps;
        private set => SetProperty(ref _camerasFirstAdapterMaxSpeedMbps, value);
    }

    public int CamerasFirstAdapterInSpeedKbS
    {
        get => _camerasFirstAdapterInSpeedKbS;
        private set => SetProperty(ref _camerasFirstAdapterInSpeedKbS, value);
    }

    public int CamerasSecondAdapterMaxSpeedMbps
    {
        get => _camerasSecondAdapterMaxSpeedMbps;
        private set => SetProperty(ref _camerasSecondAdapterMaxSpeedMbps, value);
    }

    public int CamerasSecondAdapterInSpeedKbS
    {
        get => _camerasSecondAdapterInSpeedKbS;
        private set => SetProperty(ref _camerasSecondAdapterInSpeedKbS, value);
    }

    public int CamerasSecondAdapterOutSpeedKbS
    {
        get => _camerasSecondAdapterOutSpeedKbS;
        private set => SetProperty(ref _camerasSecondAdapterOutSpeedKbS, value);
    }

    public int ClientsSecondAdapterMaxSpeedMbps
    {
        get => _clientsSecondAdapterMaxSpeedMbps;
        private set => SetProperty(ref _clientsSecondAdapterMaxSpeedMbps, value);
    }

    public int ClientsSecondAdapterOutSpeedKbS
    {
        get => _clientsSecondAdapterOutSpeedKbS;
        private set => SetProperty(ref _clientsSecondAdapterOutSpeedKbS, value);
    }

    public bool IsHost2ExistAndEnabled
    {
        get => _isHost2ExistAndEnabled;
        private set => SetProperty(ref _isHost2ExistAndEnabled, value);
    }

    public bool IsHost3ExistAndEnabled
    {
        get => _isHost3ExistAndEnabled;
        private set => SetProperty(ref _isHost3ExistAndEnabled, value);
    }

    public bool IsHost4ExistAndEnabled
    {
        get => _isHost4ExistAndEnabled;
        private set => SetProperty(ref _isHost4ExistAndEnabled, value);
    }

    public string PrimaryAdapterMac
    {
        get => _primaryAdapterMac;
        private set => SetProperty(ref _primaryAdapterMac, value);
    }

    public string PrimaryAdapterIp
    {
        get => _primaryAdapterIp;
        private set => SetProperty(ref _primaryAdapterIp, value);
    }

    public string PrimaryAdapterMask
    {
        get => _primaryAdapterMask;
        private set => SetProperty(ref _primaryAdapterMask, value);
    }

    public string CamerasFirstAdapterMac
    {
        get => _camerasFirstAdapterMac;
        private set => SetProperty(ref _camerasFirstAdapterMac, value);
    }

    public string CamerasFirstAdapterIp
    {
        get => _camerasFirstAdapterIp;
        private set => SetProperty(ref _camerasFirstAdapterIp, value);
    }

    public string CamerasFirstAdapterMask
    {
        get => _camerasFirstAdapterMask;
        private set => SetProperty(ref _camerasFirstAdapterMask, value);
    }

    public string CamerasSecondAdapterMac
    {
        get => _camerasSecondAdapterMac;
        private set => SetProperty(ref _camerasSecondAdapterMac, value);
    }

    public string CamerasSecondAdapterIp
    {
        get => _camerasSecondAdapterIp;
        private set => SetProperty(ref _camerasSecondAdapterIp, value);
    }

    public string CamerasSecondAdapterMask
    {
        get => _camerasSecondAdapterMask;
        private set => SetProperty(ref _camerasSecondAdapterMask, value);
    }

    public string ClientsSecondAdapterMac
    {
        get => _clientsSecondAdapterMac;
        private set => SetProperty(ref _clientsSecondAdapterMac, value);
    }

    public string ClientsSecondAdapterIp
    {
        get => _clientsSecondAdapterIp;
        private set => SetProperty(ref _clientsSecondAdapterIp, value);
    }

    public string ClientsSecondAdapterMask
    {
        get => _clientsSecondAdapterMask;
        private set => SetProperty(ref _clientsSecondAdapterMask, value);
    }

    public string PrimaryAdapterGateway
    {
        get => _primaryAdapterGateway;
        private set => SetProperty(ref _primaryAdapterGateway, value);
    }

    public string CamerasFirstAdapterGateway
    {
        get => _camerasFirstAdapterGateway;
        private set => SetProperty(ref _camerasFirstAdapterGateway, value);
    }

    public string CamerasSecondAdapterGateway
    {
        get => _camerasSecondAdapterGateway;
        private set => SetProperty(ref _camerasSecondAdapterGateway, value);
    }

    public string ClientsSecondAdapterGateway
    {
        get => _clientsSecondAdapterGateway;
        private set => SetProperty(ref _clientsSecondAdapterGateway, value);
    }

    /// <summary>
    /// Set once in the constructor and non-null, because a null argument throws; every public value
    /// is copied from it.
    /// </summary>
    private TelreRexServerSettings Settings { get; }

    public VideoServerNetworkStatistic(TelreRexServerSettings settings)
    {
        Settings = settings ?? throw new ArgumentNullException(nameof(settings));
        // Host flags are computed before any speed because the Eth1 input routing below reads
        // IsHost2ExistAndEnabled.
        IsHost2ExistAndEnabled = Settings.HasNetworkAdapter2 && IsAdapterEnabled(Settings.IP2!);
        IsHost3ExistAndEnabled = Settings.HasNetworkAdapter3 && IsAdapterEnabled(Settings.IP3!);
        IsHost4ExistAndEnabled = Settings.HasNetworkAdapter4 && IsAdapterEnabled(Settings.IP4!);
        PrimaryAdapterMaxSpeedMbps = Settings.Eth0MaxSpeed;
        PrimaryAdapterOutSpeedKbS = Settings.Eth0OutSpeed;
        // When host 2 is absent or has a blank IP, Eth1 input speed is shown as the primary
        // adapter's input; otherwise PrimaryAdapterInSpeedKbS keeps its default 0. Construction
        // also copies Eth1InSpeed into CamerasFirstAdapterInSpeedKbS in both cases.
        if (!IsHost2ExistAndEnabled)
        {
            PrimaryAdapterInSpeedKbS = Settings.Eth1InSpeed;
        }
        CamerasFirstAdapterMaxSpeedMbps = Settings.Eth1MaxSpeed;
        CamerasFirstAdapterInSpeedKbS = Settings.Eth1InSpeed;
        CamerasSecondAdapterMaxSpeedMbps = Settings.Eth2MaxSpeed;
        CamerasSecondAdapterInSpeedKbS = Settings.Eth2InSpeed;
        ClientsSecondAdapterMaxSpeedMbps = Settings.Eth3MaxSpeed;
        // ClientsSecondAdapterOutSpeedKbS takes Eth3OutSpeed directly here.
        // CamerasSecondAdapterOutSpeedKbS is not set, so it stays 0 until the handler's
        // Eth3OutSpeed case routes a value to it.
        ClientsSecondAdapterOutSpeedKbS = Settings.Eth3OutSpeed;
        PrimaryAdapterMac = Settings.Mac0!;
        PrimaryAdapterIp = Settings.IP!;
        PrimaryAdapterMask = Settings.Mask;
        CamerasFirstAdapterMac = Settings.Mac1;
        CamerasFirstAdapterIp = Settings.IP2!;
        CamerasFirstAdapterMask = Settings.Mask2;
        CamerasSecondAdapterMac = Settings.Mac2;
        CamerasSecondAdapterIp = Settings.IP3!;
        CamerasSecondAdapterMask = Settings.Mask3;
        ClientsSecondAdapterMac = Settings.Mac3;
        ClientsSecondAdapterIp = Settings.IP4!;
        ClientsSecondAdapterMask = Settings.Mask4;
        PrimaryAdapterGateway = Settings.Gateway;
        CamerasFirstAdapterGateway = Settings.Gateway2;
        CamerasSecondAdapterGateway = Settings.Gateway3;
        ClientsSecondAdapterGateway = Settings.Gateway4;
        // Subscribing after all copies means the handler only refreshes values that change from
        // here on.
        Settings.PropertyChanged += SettingsOnPropertyChanged;

        // The single-argument Timer constructor leaves the timer unscheduled, so nothing is
        // queried until StartReceiving.
        _updateStatisticTimer = new Timer(OnUpdateStatisticTimerCallback);
    }

    public void Dispose()
    {
        // Exchange returns the previous value, so only the first call sees 0 and proceeds; later
        // or concurrent calls return at once.
        if (Interlocked.Exchange(ref _disposed, 1) != 0)
        {
            return;
        }

        if (Settings != null)
        {
            Settings.PropertyChanged -= SettingsOnPropertyChanged;
        }
        // The timer is suspended before being disposed. A callback already in progress may still
        // finish its query after this point.
        StopReceiving();
        _updateStatisticTimer.Dispose();
    }
    /// <summary>
    /// Triggers one statistics query on the settings object outside the timer schedule. Any
    /// exception is discarded, so a failed query leaves every property at its last value instead of
    /// escaping to the caller or a pool thread.
    /// </summary>
    public void ReceiveStatisticInstantly()
    {
        try
        {
            Settings.QueryNetworkStatistics();
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// The first query runs immediately on a pool thread, then every 5000 ms. Calling this again
    /// restarts that schedule from now, and calling it after Dispose makes Change throw
    /// ObjectDisposedException.
    /// </summary>
    public void StartReceiving()
    {
        var period = TimeSpan.FromMilliseconds(5000);

        // Всегда задавать период для таймера обязательно, иначе он будет работать только один раз.
        _updateStatisticTimer.Change(TimeSpan.Zero, period);
    }

    /// <summary>
    /// Infinite due time and period suspend the timer without disposing it; only Dispose calls
    /// this.
    /// </summary>
    private void StopReceiving()
    {
        _updateStatisticTimer.Change(Timeout.Infinite, Timeout.Infinite);
    }

    /// <summary>
    /// Runs on whichever thread raised the settings event and maps each changed name to the
    /// property that mirrors it. Unlisted names, including a null name, fall to default and change
    /// nothing.
    /// </summary>
    private void SettingsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(TelreRexServerSettings.Eth0MaxSpeed):
                PrimaryAdapterMaxSpeedMbps = Settings.Eth0MaxSpeed;
                break;
            case nameof(TelreRexServerSettings.Eth0OutSpeed):
                PrimaryAdapterOutSpeedKbS = Settings.Eth0OutSpeed;
                break;
            case nameof(TelreRexServerSettings.Eth1MaxSpeed):
                CamerasFirstAdapterMaxSpeedMbps = Settings.Eth1MaxSpeed;
                break;
            // Example: HasNetworkAdapter2 true but IP2 blank makes IsHost2ExistAndEnabled false,
            // so Eth1InSpeed 1200 becomes PrimaryAdapterInSpeedKbS 1200 and
            // CamerasFirstAdapterInSpeedKbS 0. The flag is read as cached, so a host 2 change
            // re-routes only from the next Eth1InSpeed change; values already stored are not
            // moved.
            case nameof(TelreRexServerSettings.Eth1InSpeed):
                if (IsHost2ExistAndEnabled)
                {
                    CamerasFirstAdapterInSpeedKbS = Settings.Eth1InSpeed;
                }
                else
                {
                    PrimaryAdapterInSpeedKbS = Settings.Eth1InSpeed;
                    CamerasFirstAdapterInSpeedKbS = 0;
                }
                break;
            case nameof(TelreRexServerSettings.Eth2MaxSpeed):
                CamerasSecondAdapterMaxSpeedMbps = Settings.Eth2MaxSpeed;
                break;
            case nameof(TelreRexServerSettings.Eth2InSpeed):
                CamerasSecondAdapterInSpeedKbS = Settings.Eth2InSpeed;
                break;
            case nameof(TelreRexServerSettings.Eth3MaxSpeed):
                ClientsSecondAdapterMaxSpeedMbps = Settings.Eth3MaxSpeed;
                break;
            // Adapter 4 is tested live from Settings with the same rule as IsHost4ExistAndEnabled.
            // Example: HasNetworkAdapter4 false and Eth3OutSpeed 800 give
            // CamerasSecondAdapterOutSpeedKbS 800 and ClientsSecondAdapterOutSpeedKbS 0. With
            // adapter 4 present and a non-blank IP4, the 800 goes to the clients adapter and the
            // cameras value keeps what it had.
            case nameof(TelreRexServerSettings.Eth3OutSpeed):
                if (Settings.HasNetworkAdapter4 && IsAdapterEnabled(Settings.IP4!))
                {
                    ClientsSecondAdapterOutSpeedKbS = Settings.Eth3OutSpeed;
                }
                else
                {
                    CamerasSecondAdapterOutSpeedKbS = Settings.Eth3OutSpeed;
                    ClientsSecondAdapterOutSpeedKbS = 0;
                }
                break;
            // An IP change also recomputes the host flag, because the flag depends on the IP being
            // non-blank; the HasNetworkAdapter cases recompute the same flag from the other side.
            case nameof(TelreRexServerSettings.IP2):
                CamerasFirstAdapterIp = Settings.IP2!;
                IsHost2ExistAndEnabled = Settings.HasNetworkAdapter2 && IsAdapterEnabled(Settings.IP2!);
                break;
            case nameof(TelreRexServerSettings.HasNetworkAdapter2):
                IsHost2ExistAndEnabled = Settings.HasNetworkAdapter2 && IsAdapterEnabled(Settings.IP2!);
                break;
            case nameof(TelreRexServerSettings.IP3):
                CamerasSecondAdapterIp = Settings.IP3!;
                IsHost3ExistAndEnabled = Settings.HasNetworkAdapter3 && IsAdapterEnabled(Settings.IP3!);
                break;
            case nameof(TelreRexServerSettings.HasNetworkAdapter3):
                IsHost3ExistAndEnabled = Settings.HasNetworkAdapter3 && IsAdapterEnabled(Settings.IP3!);
                break;
            case nameof(TelreRexServerSettings.IP4):
                ClientsSecondAdapterIp = Settings.IP4!;
                IsHost4ExistAndEnabled = Settings.HasNetworkAdapter4 && IsAdapterEnabled(Settings.IP4!);
                break;
            case nameof(TelreRexServerSettings.HasNetworkAdapter4):
                IsHost4ExistAndEnabled = Settings.HasNetworkAdapter4 && IsAdapterEnabled(Settings.IP4!);
                break;
            // MAC names count from 0, while IP, Mask and Gateway count from an unsuffixed first
            // one. So Mac1 pairs with IP2, Mask2 and Gateway2 on the first camera adapter, and
            // Mac3 pairs with the suffix-4 fields on the clients adapter.
            case nameof(TelreRexServerSettings.Mac0):
                PrimaryAdapterMac = Settings.Mac0!;
                break;
            case nameof(TelreRexServerSettings.IP):
                PrimaryAdapterIp = Settings.IP!;
                break;
            case nameof(TelreRexServerSettings.Mask):
                PrimaryAdapterMask = Settings.Mask;
                break;
            case nameof(TelreRexServerSettings.Mac1):
                CamerasFirstAdapterMac = Settings.Mac1;
                break;
            case nameof(TelreRexServerSettings.Mask2):
                CamerasFirstAdapterMask = Settings.Mask2;
                break;
            case nameof(TelreRexServerSettings.Mac2):
                CamerasSecondAdapterMac = Settings.Mac2;
                break;
            case nameof(TelreRexServerSettings.Mask3):
                CamerasSecondAdapterMask = Settings.Mask3;
                break;
            case nameof(TelreRexServerSettings.Mac3):
                ClientsSecondAdapterMac = Settings.Mac3;
                break;
            case nameof(TelreRexServerSettings.Mask4):
                ClientsSecondAdapterMask = Settings.Mask4;
                break;
            case nameof(TelreRexServerSettings.Gateway):
                PrimaryAdapterGateway = Settings.Gateway;
                break;
            case nameof(TelreRexServerSettings.Gateway2):
                CamerasFirstAdapterGateway = Settings.Gateway2;
                break;
            case nameof(TelreRexServerSettings.Gateway3):
                CamerasSecondAdapterGateway = Settings.Gateway3;
                break;
            case nameof(TelreRexServerSettings.Gateway4):
                ClientsSecondAdapterGateway = Settings.Gateway4;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only a non-blank IP string counts as enabled; null, empty or whitespace means disabled, and
    /// the text is not parsed as an address.
    /// </summary>
    private bool IsAdapterEnabled(string adapterIp) => !string.IsNullOrWhiteSpace(adapterIp);

    /// <summary>
    /// The timer passes itself as state, which is ignored; each tick performs exactly one
    /// ReceiveStatisticInstantly call.
    /// </summary>
    private void OnUpdateStatisticTimerCallback(object? state) => ReceiveStatisticInstantly();
}
