/*
 * Shows a channel's ONVIF camera settings as bindable properties and keeps them in step with three
 * server-side settings objects: primary, PTZ and GPIO. CreateAsync reads the camera's
 * configuration. The constructor then builds an "original" snapshot from the server and an
 * "actual" copy overlaid with the camera's values. Property edits pass through OnPropertyChanged
 * into the actual copies and recompute HasUnsavedChanges against the originals, while watchers on
 * the channel recompute HasExternalChanges against fresh server reads. SaveAsync applies the
 * actual copies to the server and makes them the new originals, and Dispose detaches the watchers.
 */
using System.ComponentModel;
using System.Net;
using Catel;
using TelreRex.Settings;
using TelreRex.Settings.Onvif;
using System.Threading;
using System.Threading.Tasks;
using Onvif;
using TelreRex.Configurator.SDK.Models.Channels.Settings.Onvif;

namespace TelreRex.Configurator.SDK.Models.Channels.Settings;

public class ChannelOnvifSettings : NotifyObject, IChannelOnvifSettings
{
    private StreamUriDescriptor _url1;
    private StreamUriDescriptor _url2;
    private bool _isSecondaryStreamEnabled;
    private bool _isPTZEnabled;
    private int _numInPins;
    private int _numOutPins;

    private bool _hasUnsavedChanges;
    private bool _hasExternalChanges;
    private int _portRtsp;
    private int _portHttp;
    private bool _useTcp;
    private int _timeout;
    private readonly TelreRexChannel _channel;
    private readonly IOnvifConnectionPointSettings _connectionPoint;
    private readonly OnvifPrimaryConfigOnCamera _camPrimaryConfig;
    private readonly OnvifPtzConfigOnCamera _camPtzConfig;
    /// <summary>
    /// The originals hold the state last loaded from or saved to the server, and the actual copies
    /// collect edits and camera values. Comparing each pair gives HasUnsavedChanges.
    /// </summary>
    private IpCameraPrimarySettingsOnServer _primarySettingOriginal = null!;
    private IpCameraPrimarySettingsOnServer _primarySettingActual = null!;
    private OnvifPtzSettingsOnServer _ptzSettingOriginal = null!;
    private OnvifPtzSettingsOnServer _ptzSettingActual = null!;
    private OnvifGpioSettingsOnServer _gpioSettingsOriginal = null!;
    private OnvifGpioSettingsOnServer _gpioSettingsActual = null!;
    private readonly List<IPropertyWatcher> _externalChangesWatchers;
    /// <summary>
    /// While this is above zero, OnPropertyChanged only raises notifications and writes nothing
    /// into the actual settings. Interlocked keeps nested monitors balanced.
    /// </summary>
    private int _ignorePropertyChangedCounter = 0;

    /// <summary>
    /// Holds only the camera's H264 entries. The private setter lets InitPropertiesFrom append an
    /// empty placeholder when the camera offers none.
    /// </summary>
    public IReadOnlyList<StreamUriDescriptor> PossibleUrls { get; private set; }
    public IReadOnlyList<DigitalInputConfig> InPins { get; }
    public IReadOnlyList<RelayConfig> OutPins { get; }

    public StreamUriDescriptor Url1
    {
        get =>_url1;
        set => SetProperty(ref _url1, value);
    }
    public StreamUriDescriptor Url2
    {
        get => _url2;
        set => SetProperty(ref _url2, value);
    }

    public bool IsSecondaryStreamEnabled 
    { 
        get => _isSecondaryStreamEnabled; 
        set => SetProperty(ref _isSecondaryStreamEnabled, value); 
    }

    public bool IsPTZEnabled 
    { 
        get => _isPTZEnabled; 
        set => SetProperty(ref _isPTZEnabled, value); 
    }

    public int NumInPins 
    { 
        get => _numInPins; 
        set => SetProperty(ref _numInPins, value); 
    }

    public int NumOutPins 
    { 
        get => _numOutPins; 
        set => SetProperty(ref _numOutPins, value); 
    }

    /// <summary>
    /// True when any actual settings object differs from its original. It is set only by
    /// CheckForUnsavedChanges and SaveAsync.
    /// </summary>
    public bool HasUnsavedChanges
    {
        get => _hasUnsavedChanges;
        private set => SetProperty(ref _hasUnsavedChanges, value);
    }

    /// <summary>
    /// True when a fresh server read differs from the originals, meaning the server changed after
    /// the load or the last save.
    /// </summary>
    public bool HasExternalChanges
    {
        get => _hasExternalChanges;
        private set => SetProperty(ref _hasExternalChanges, value);
    }

    public int PortRTSP 
    { 
        get => _portRtsp; 
        set => SetProperty(ref _portRtsp, value); 
    }

    public int PortHTTP 
    { 
        get => _portHttp; 
        set => SetProperty(ref _portHttp, value); 
    }

    public bool UseTCP 
    { 
        get => _useTcp; 
        set => SetProperty(ref _useTcp, value); 
    }

    public int Timeout 
    { 
        get => _timeout; 
        set => SetProperty(ref _timeout, value); 
    }

    public bool IsDetectorSupported { get; }
    public bool IsPTZSupported { get; }
    
    public ChannelOnvifSettings(
        TelreRexChannel channel, 
        IOnvifConnectionPointSettings connectionPoint,
        OnvifPrimaryConfigOnCamera camPrimaryConfig,
        OnvifPtzConfigOnCamera camPtzConfig,
        IReadOnlyList<DigitalInputConfig> digitalInputs,
        IReadOnlyList<RelayConfig> relays)
    {
        _channel = channel;
        _connectionPoint = connectionPoint;
        _camPrimaryConfig = camPrimaryConfig;
        _camPtzConfig = camPtzConfig;

        _primarySettingOriginal = new IpCameraPrimarySettingsOnServer(channel);
        _ptzSettingOriginal = new OnvifPtzSettingsOnServer(channel);
        _gpioSettingsOriginal = new OnvifGpioSettingsOnServer(channel);

        IsDetectorSupported = camPrimaryConfig.Events_PullPointSupport;
        IsPTZSupported = camPtzConfig.IsPTZ;
        
        // Streams in any other encoding are dropped, so they can never be chosen as Url1 or Url2.
        PossibleUrls = camPrimaryConfig.PossibleUrls
            .Where(item => item.VideoEncoding == VideoEncoding.H264)
            .ToList();
        InPins = digitalInputs;
        OutPins = relays;
        // The actual objects are clones, so edits and camera overlays leave the originals intact
        // as the comparison baseline.
        _primarySettingActual = _primarySettingOriginal.Clone();
        _gpioSettingsActual = _gpioSettingsOriginal.Clone();
        _ptzSettingActual = _ptzSettingOriginal.Clone();
        _primarySettingActual.CopyFrom(camPrimaryConfig, camPtzConfig, NumInPins > 0 || NumOutPins > 0, IsPTZEnabled);
        _ptzSettingActual.CopyFrom(camPtzConfig);
        _gpioSettingsActual.CopyFrom(digitalInputs, relays);
        // Passed by ref into the actual primary settings, so the camera's ports and default URLs
        // land in the edited copy, not in the original.
        UpdateAddressesOutput(ref _primarySettingActual, connectionPoint, camPrimaryConfig);
        InitPropertiesFrom(_primarySettingActual, _gpioSettingsActual);
        // Each watcher tracks one server-side settings group, and any change it reports triggers
        // CheckForExternalChanges.
        _externalChangesWatchers =
        [
            IpCameraPrimarySettingsOnServer.CreateWatcher(_channel),
            OnvifPtzSettingsOnServer.CreateWatcher(_channel),
            OnvifGpioSettingsOnServer.CreateWatcher(_channel),
        ];
        foreach (var watcher in _externalChangesWatchers)
            watcher.PropertyChanged += WatcherOnPropertyChanged;
        // This can already report true when the camera's values overlaid above differ from what
        // the server stored.
        CheckForUnsavedChanges();
    }

    
    /// <summary>
    /// The counter goes up when the token is created and down when it is disposed, so a using scope
    /// covers exactly the assignments inside it.
    /// </summary>
    private IDisposable CreateIgnorePropertyChangedMonitor() =>
        new DisposableToken(this, 
            _ => Interlocked.Increment(ref _ignorePropertyChangedCounter), 
            _ => Interlocked.Decrement(ref _ignorePropertyChangedCounter)
        );

    private void InitPropertiesFrom(IpCameraPrimarySettingsOnServer primarySetting, OnvifGpioSettingsOnServer onvifGpioSettings)
    {
        // The values below come from stored settings, so the monitor keeps them from being written
        // back or triggering change checks. Only notifications are raised.
        using var _ = CreateIgnorePropertyChangedMonitor();
        // Picks the stream whose URI matches the stored URL, or else the first H264 stream. If the
        // camera has no H264 stream the result is null, and the block below substitutes an empty
        // descriptor.
        Url1 = PossibleUrls.FirstOrDefault(url => url.Uri == primarySetting.URL) ?? PossibleUrls.FirstOrDefault()!;
        if (Url1 == null)
        {
            Url1 = new StreamUriDescriptor(string.Empty, string.Empty, VideoEncoding.H264);
            PossibleUrls = new List<StreamUriDescriptor>(PossibleUrls) { Url1 };
        }
        // Matches the stored URL2, or else falls back to the second possible stream and may end up
        // null. For example, with streams [A, B] and an empty URL2, Url2 becomes B but the
        // secondary stream stays disabled.
        Url2 = PossibleUrls.FirstOrDefault(url => url.Uri == primarySetting.URL2) ?? PossibleUrls.Skip(1).FirstOrDefault()!;
        // The flag is true exactly when a secondary URL is stored and was resolved.
        IsSecondaryStreamEnabled = !string.IsNullOrEmpty(primarySetting.URL2) && Url2 != null;
        PortRTSP = primarySetting.PortRTSP;
        // PortHTTP is backed by the server's audio port field.
        PortHTTP = primarySetting.PortForAudio;
        UseTCP = primarySetting.UseTcp;
        Timeout = primarySetting.Timeout;
        IsPTZEnabled = primarySetting.IsIpPtzEnabled;
        NumInPins = onvifGpioSettings.NumInPins;
        NumOutPins = onvifGpioSettings.NumOutPins;
        // Re-derives the PTZ-related fields of the given settings from the flags just loaded.
        primarySetting.RecalculateIpPtz(_camPrimaryConfig, _camPtzConfig, NumInPins > 0 || NumOutPins > 0, IsPTZEnabled);
    }

    public void Dispose()
    {
        // Unsubscribes before disposing so a late event cannot run CheckForExternalChanges through
        // a disposed watcher.
        foreach (var watcher in _externalChangesWatchers)
        {
            watcher.PropertyChanged -= WatcherOnPropertyChanged;
            watcher.Dispose();
        }
    }

    public async Task SaveAsync(Action<string>? trace, CancellationToken cancellationToken, bool suppressReconnection = false)
    {
        TelreRexServer server = _channel.Server;
        // The connection point is saved first and awaited before the three settings groups are
        // applied.
        if (_connectionPoint.HasUnsavedChanges)
            await _connectionPoint.SaveAsync(trace, cancellationToken, suppressReconnection);
        // The three groups are applied concurrently, and each result replaces its actual field. If
        // any apply throws, WhenAll rethrows and the originals and flags below stay unchanged.
        await Task.WhenAll(
            Task.Factory.StartNew(async () => _primarySettingActual = await server.ApplySettingsAsync(_primarySettingActual, trace, suppressReconnection, cancellationToken), cancellationToken).Unwrap(),
            Task.Factory.StartNew(async () => _ptzSettingActual = await server.ApplySettingsAsync(_ptzSettingActual, trace, suppressReconnection, cancellationToken), cancellationToken).Unwrap(),
            Task.Factory.StartNew(async () => _gpioSettingsActual = await server.ApplySettingsAsync(_gpioSettingsActual, trace, suppressReconnection, cancellationToken), cancellationToken).Unwrap()
        ).ConfigureAwait(false);
        // Clones keep the new originals independent of later edits to the actual objects.
        _primarySettingOriginal = _primarySettingActual.Clone();
        _gpioSettingsOriginal = _gpioSettingsActual.Clone();
        _ptzSettingOriginal = _ptzSettingActual.Clone();
        HasUnsavedChanges = HasExternalChanges = false;
        // Refreshes the bound properties from what the server returned, under the ignore monitor.
        InitPropertiesFrom(_primarySettingActual, _gpioSettingsActual);
    }

    protected override void OnPropertyChanged(string propertyName)
    {
        // Inside an ignore monitor, listeners are still notified, but the actual settings and
        // HasUnsavedChanges are left untouched.
        if (_ignorePropertyChangedCounter > 0)
        {
            base.OnPropertyChanged(propertyName);
            return;
        }
        switch (propertyName)
        {
            case nameof(Url1):
                // Url1 is never null after InitPropertiesFrom, which substitutes a placeholder, so
                // no null check is made here.
                _primarySettingActual.URL = Url1.Uri;
                CheckForUnsavedChanges();
                break;
            case nameof(Url2):
                _primarySettingActual.URL2 = Url2?.Uri ?? string.Empty;
                CheckForUnsavedChanges();
                break;
            case nameof(IsSecondaryStreamEnabled):
                // Reads as enabled ? (Url2's URI or empty) : empty. Disabling therefore stores an
                // empty URL2 while Url2 keeps its selection for re-enabling.
                _primarySettingActual.URL2 = IsSecondaryStreamEnabled ? Url2?.Uri ?? string.Empty : string.Empty;
                CheckForUnsavedChanges();
                break;
            case nameof(IsPTZEnabled):
                // PTZ enablement and the pin counts together feed RecalculateIpPtz, so a change to
                // any of them recomputes it.
                _primarySettingActual.RecalculateIpPtz(_camPrimaryConfig, _camPtzConfig, NumInPins > 0 || NumOutPins > 0, IsPTZEnabled);
                CheckForUnsavedChanges();
                break;
            case nameof(PortRTSP):
                _primarySettingActual.PortRTSP = PortRTSP;
                CheckForUnsavedChanges();
                break;
            case nameof(PortHTTP):
                _primarySettingActual.PortForAudio = PortHTTP;
                CheckForUnsavedChanges();
                break;
            case nameof(UseTCP):
                _primarySettingActual.UseTcp = UseTCP;
                CheckForUnsavedChanges();
                break;
            case nameof(Timeout):
                _primarySettingActual.Timeout = Timeout;
                CheckForUnsavedChanges();
                break;
            case nameof(NumInPins):
                // Pin counts go into the GPIO settings, and they also affect the primary settings
                // through RecalculateIpPtz.
                _gpioSettingsActual.NumInPins = NumInPins;
                _primarySettingActual.RecalculateIpPtz(_camPrimaryConfig, _camPtzConfig, NumInPins > 0 || NumOutPins > 0, IsPTZEnabled);
                CheckForUnsavedChanges();
                break;
            case nameof(NumOutPins):
                _gpioSettingsActual.NumOutPins = NumOutPins;
                _primarySettingActual.RecalculateIpPtz(_camPrimaryConfig, _camPtzConfig, NumInPins > 0 || NumOutPins > 0, IsPTZEnabled);
                CheckForUnsavedChanges();
                break;
        }
        base.OnPropertyChanged(propertyName);
    }

    public static async Task<IChannelOnvifSettings> CreateAsync(TelreRexChannel channel, IOnvifConnectionPointSettings connectionPoint, Action<string>? trace, CancellationToken cancellationToken)
    {
        // Falls back to port 80 when the connection point has no ONVIF port.
        var serviceAddress = new UriBuilder
        {
            Host = connectionPoint.IP,
            Port = connectionPoint.PortOnvif ?? 80,
        }.Uri;
        var credentials = new NetworkCredential(connectionPoint.Login, connectionPoint.Password);
        // The configurator is disposed when the method returns, after all four reads.
        using var onvifConfig = new OnvifCameraConfigurator(channel, serviceAddress, credentials, trace);
        OnvifPrimaryConfigOnCamera camPrimaryConfig;
        try
        {
            camPrimaryConfig = await onvifConfig.GetPrimarySettingsAsync(cancellationToken).ConfigureAwait(false);
        }
        catch (OnvifCameraException ex)
        {
            // Only a primary-settings failure aborts creation, and it is rethrown in translated
            // form.
            throw OnvifExceptionsTranslator.Translate(ex);
        }
        
        OnvifPtzConfigOnCamera camPtzConfig;
        try
        {
            camPtzConfig = await onvifConfig.GetPtzSettingsAsync(cancellationToken).ConfigureAwait(false);
        }
        catch (Exception)
        {
            // A failed PTZ query yields a default configuration, so cameras without PTZ still get
            // a settings object.
            camPtzConfig = new OnvifPtzConfigOnCamera();
        }
        
        IReadOnlyList<DigitalInputConfig> digitalInputsConfig;
        try
        {
            digitalInputsConfig = await onvifConfig.GetDigitalInputsConfigAsync(cancellationToken).ConfigureAwait(false);
        }
        catch (Exception)
        {
            // A failed input or relay query yields an empty list, and the relay query below does
            // the same.
            digitalInputsConfig = Array.Empty<DigitalInputConfig>();
        }
        
        IReadOnlyList<RelayConfig> relaysConfig;
        try
        {
            relaysConfig = await onvifConfig.GetRelaysConfigAsync(cancellationToken).ConfigureAwait(false);
        }
        catch (Exception)
        {
            relaysConfig = Array.Empty<RelayConfig>();
        }

        return new ChannelOnvifSettings(
            channel,
            connectionPoint,
            camPrimaryConfig,
            camPtzConfig,
            digitalInputsConfig,
            relaysConfig);
    }

    private void WatcherOnPropertyChanged(object? sender, PropertyChangedEventArgs e) => CheckForExternalChanges();

    private void CheckForExternalChanges()
    {
        // Each call reads the current server state fresh rather than reusing the cached originals.
        var onCamPrimarySettings = new IpCameraPrimarySettingsOnServer(_channel);
        var onCamPtzSettings = new OnvifPtzSettingsOnServer(_channel);
        var onCamGpioSettings = new OnvifGpioSettingsOnServer(_channel);
        HasExternalChanges = 
            !_primarySettingOriginal.Equals(onCamPrimarySettings) || 
            !_ptzSettingOriginal.Equals(onCamPtzSettings) ||
            !_gpioSettingsOriginal.Equals(onCamGpioSettings);
    }

    private void CheckForUnsavedChanges()
    {
        // Compares by Equals, so reassigning an identical value keeps the flag false.
        HasUnsavedChanges = 
            !_primarySettingOriginal.Equals(_primarySettingActual) ||
            !_ptzSettingOriginal.Equals(_ptzSettingActual) ||
            !_gpioSettingsOriginal.Equals(_gpioSettingsActual);
    }
    
    private void UpdateAddressesOutput(
        ref IpCameraPrimarySettingsOnServer settings,
        IOnvifConnectionPointSettings connectionSettings,
        OnvifPrimaryConfigOnCamera camConfig)
    {
        // The server's ONVIF port is changed only when the connection point defines one.
        if (connectionSettings.PortOnvif.HasValue)
            settings.PortOnvif = connectionSettings.PortOnvif.Value;
        
        // Camera-reported ports always overwrite the stored ones, and the camera's HTTP port
        // serves both the detector and audio.
        settings.PortRTSP = camConfig.PortRTSP;
        settings.PortForDetector = camConfig.PortHTTP;
        settings.PortForAudio = camConfig.PortHTTP;

        // A stored URL is kept, and only an empty one is replaced by the first H264 stream.
        if(string.IsNullOrEmpty(settings.URL))
            settings.URL = PossibleUrls.FirstOrDefault()?.Uri;
        
        // An empty URL2 becomes the second stream, or the first when only one exists, so with a
        // single stream both URLs end up the same.
        if(string.IsNullOrEmpty(_primarySettingActual.URL2))
            settings.URL2 = PossibleUrls.Skip(1).FirstOrDefault()?.Uri ?? PossibleUrls.FirstOrDefault()?.Uri;

        // Recomputes the PTZ-related fields with PTZ disabled.
        settings.RecalculateIpPtz(camConfig, _camPtzConfig, NumInPins > 0 || NumOutPins > 0, false);
    }
}
