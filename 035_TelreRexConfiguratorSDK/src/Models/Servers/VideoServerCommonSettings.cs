/*
 * Presents a video server's general settings as bindable properties and tracks edits against the
 * server's values. The constructor reads eight settings objects from the server and keeps each as
 * an original plus a cloned actual copy. Property setters flow through OnPropertyChanged, which
 * writes the new value into the matching actual object and recomputes HasUnsavedChanges by
 * comparing each original with its actual. Watchers on the server trigger a re-read whose
 * comparison with the originals sets HasExternalChanges, and a one-second timer refreshes the
 * displayed server clock. SaveAsync pushes the actual objects to the server, then makes the
 * results the new originals and reloads the properties.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using TelreRex;
using TelreRex.Common.Models.Servers;
using TelreRex.Settings;

namespace TelreRex.Configurator.SDK.Models.Servers
{
    public sealed class VideoServerCommonSettings : NotifyObject, ICommonSettings, ISettings, INotifyPropertyChanged, IDisposable
    {
        // Backing fields for UI-bound properties
        private string _name;
        /// <summary>
        /// Set only by OnTick, as the server's current time plus the offset held in the actual time
        /// settings, refreshed on each timer tick.
        /// </summary>
        private DateTime _dateTime;
        private int _ipChannelsCount;
        private string? _ntpServerAddress;
        private TimeSpan _timezoneOffset;

        private bool _isSnmpExist;
        private bool _isSnmpEnabled;

        /// <summary>
        /// Created in the constructor after the first InitPropertiesFrom call. Its own
        /// PropertyChanged events go through NatSettingsModelPropertyChanged rather than
        /// OnPropertyChanged.
        /// </summary>
        private NatSettingsModel _natSettingsModel;
        private string? _snmpTrapAddress;
        private uint _snmpTrapPort;

        private bool _isAuthServerSupported;
        private bool _isAuthServerEnabled;
        private string? _authServerAddress;
        private uint _authServerPort;

        private string? _redirectToSafeRegionEndpoint;

        private bool _hasUnsavedChanges;
        private bool _hasExternalChanges;
        /// <summary>
        /// True only while IPChannelsCount differs from its original value; see
        /// CheckForUnsavedChanges.
        /// </summary>
        private bool _rebootRequired;

        private bool _isIntegrationDigestSettingsSupported;

        private bool _isNATSupported;

        private bool _isRtspPortSupported;
        private int? _rtspPort;

        private bool _disableWebInterface;
        private bool _isDisableWebInterfaceSupported;

        private int? _httpDigestPort;

        /// <summary>
        /// One watcher per server settings kind, created in the constructor. A PropertyChanged
        /// event from any of them makes CheckForExternalChanges re-read the server. They are
        /// unsubscribed and disposed in Dispose.
        /// </summary>
        private readonly IPropertyWatcher[] _watchers;
        /// <summary>
        /// Fires OnTick every second on a thread pool thread, starting one second after
        /// construction.
        /// </summary>
        private readonly System.Threading.Timer _timer;

        // Server settings (original/actual)
        private CommonSettings _settingsOriginal;
        /// <summary>
        /// In each pair, the original holds the server's values as last loaded or saved, and it is
        /// what both change flags compare against. The actual is a clone that property edits write
        /// into and that SaveAsync sends.
        /// </summary>
        private CommonSettings _settingsActual;

        private TelreRex.ServerTimeSettings _timeSettingsOriginal;
        /// <summary>
        /// Its TimeOffset has no bound property: SetDateTime writes it, and OnTick adds it to the
        /// server's clock.
        /// </summary>
        private TelreRex.ServerTimeSettings _timeSettingsActual;

        private SNMPSettings _snmpSettingsOriginal;
        private SNMPSettings _snmpSettingsActual;

        private AuthServerSettings _authServerSettingsOriginal;
        private AuthServerSettings _authServerSettingsActual;

        private RedirectToSafeRegionSettings _redirectToSafeRegionSettingsOriginal;
        private RedirectToSafeRegionSettings _redirectToSafeRegionSettingsActual;

        private IntegrationDigestSettings _integrationDigestSettingsOriginal;
        private IntegrationDigestSettings _integrationDigestSettingsActual;

        private NATSettings _natSettingsOriginal;
        private NATSettings _natSettingsActual;

        private ExternalSystemsSettings _externalSystemsSettingsOriginal;
        private ExternalSystemsSettings _externalSystemsSettingsActual;

        /// <summary>
        /// Above zero while InitPropertiesFrom loads values, which tells OnPropertyChanged not to
        /// copy them back into the actual settings. It is a counter rather than a flag, so nested
        /// monitors stay balanced.
        /// </summary>
        private int _ignorePropertyChangedCounter;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value, nameof(Name));
        }

        public Version Version { get; }

        public string? SerialNumber { get; }

        public DateTime DateTime => _dateTime;

        /// <summary>
        /// Stores the wanted time as an offset from the server's current clock rather than as an
        /// absolute value, so the shown time keeps running. Example: server time 12:00:00 and value
        /// 12:05:00 give a TimeOffset of 5 minutes, and a tick one second later shows 12:00:01 + 5
        /// min = 12:05:01. The offset is written straight into the actual time settings and
        /// bypasses OnPropertyChanged, so this method refreshes DateTime and the unsaved flag
        /// itself.
        /// </summary>
        public void SetDateTime(DateTime value)
        {
            _timeSettingsActual.TimeOffset = value - Server.Time;
            // Updates DateTime at once instead of waiting up to a second for the timer.
            OnTick(null);
            CheckForUnsavedChanges();
        }

        public int IPChannelsCountMax { get; }

        public int IPChannelsCount
        {
            get => _ipChannelsCount;
            set => SetProperty(ref _ipChannelsCount, value, nameof(IPChannelsCount));
        }

        public string? NtpServerAddress
        {
            get => _ntpServerAddress;
            set => SetProperty(ref _ntpServerAddress, value, nameof(NtpServerAddress));
        }

        public TimeSpan TimezoneOffset
        {
            get => _timezoneOffset;
            set => SetProperty(ref _timezoneOffset, value, nameof(TimezoneOffset));
        }

        public bool IsSNMPExist
        {
            get => _isSnmpExist;
            private set => SetProperty(ref _isSnmpExist, value, nameof(IsSNMPExist));
        }

        public bool IsSNMPEnabled
        {
            get => _isSnmpEnabled;
            set => SetProperty(ref _isSnmpEnabled, value, nameof(IsSNMPEnabled));
        }

        public NatSettingsModel NatSettingsModel
        {
            get => _natSettingsModel;
            set => SetProperty(ref _natSettingsModel, value, nameof(NatSettingsModel));
        }

        public string? SNMPTrapAddress
        {
            get => _snmpTrapAddress;
            set => SetProperty(ref _snmpTrapAddress, value, nameof(SNMPTrapAddress));
        }

        public uint SNMPTrapPort
        {
            get => _snmpTrapPort;
            set => SetProperty(ref _snmpTrapPort, value, nameof(SNMPTrapPort));
        }

        public bool IsAuthServerSupported
        {
            get => _isAuthServerSupported;
            private set => SetProperty(ref _isAuthServerSupported, value, nameof(IsAuthServerSupported));
        }

        public bool IsAuthServerEnabled
        {
            get => _isAuthServerEnabled;
            set => SetProperty(ref _isAuthServerEnabled, value, nameof(IsAuthServerEnabled));
        }

        public string? AuthServerAddress
        {
            get => _authServerAddress;
            set => SetProperty(ref _authServerAddress, value, nameof(AuthServerAddress));
        }

        public uint AuthServerPort
        {
            get => _authServerPort;
            set => SetProperty(ref _authServerPort, value, nameof(AuthServerPort));
        }

        public string? RedirectToSafeRegionEndpoint
        {
            get => _redirectToSafeRegionEndpoint;
            set => SetProperty(ref _redirectToSafeRegionEndpoint, value, nameof(RedirectToSafeRegionEndpoint));
        }

        public bool HasUnsavedChanges
        {
            get => _hasUnsavedChanges;
            private set => SetProperty(ref _hasUnsavedChanges, value, nameof(HasUnsavedChanges));
        }

        public bool HasExternalChanges
        {
            get => _hasExternalChanges;
            private set => SetProperty(ref _hasExternalChanges, value, nameof(HasExternalChanges));
        }

        public bool RebootRequired
        {
            get => _rebootRequired;
            private set => SetProperty(ref _rebootRequired, value, nameof(RebootRequired));
        }

        public bool IsIntegrationDigestSettingsSupported
        {
            get => _isIntegrationDigestSettingsSupported;
            private set => SetProperty(ref _isIntegrationDigestSettingsSupported, value, nameof(IsIntegrationDigestSettingsSupported));
        }

        public bool IsNATSupported
        {
            get => _isNATSupported;
            private set => SetProperty(ref _isNATSupported, value, nameof(IsNATSupported));
        }

        public bool IsRtspPortSupported
        {
            get => _isRtspPortSupported;
            set => SetProperty(ref _isRtspPortSupported, value, nameof(IsRtspPortSupported));
        }

        public int? RtspPort
        {
            get => _rtspPort;
            // A value of 0 is replaced by RtspPortDefault, so assigning 0 stores 7005. Null is
            // kept as null here and becomes the default only when OnPropertyChanged writes it into
            // the external systems settings.
            set => SetProperty(ref _rtspPort, value == 0 ? RtspPortDefault : value, nameof(RtspPort));
        }

        public bool DisableWebInterface
        {
            get => _disableWebInterface;
            set => SetProperty(ref _disableWebInterface, value, nameof(DisableWebInterface));
        }

        public bool IsDisableWebInterfaceSupported
        {
            get => _isDisableWebInterfaceSupported;
            set => SetProperty(ref _isDisableWebInterfaceSupported, value, nameof(IsDisableWebInterfaceSupported));
        }

        public int HttpDigestPortDefault => 7004;

        public int RtspPortDefault => 7005;

        public int? HttpDigestPort
        {
            get => _httpDigestPort;
            // As with RtspPort, 0 becomes HttpDigestPortDefault (7004), and null is kept until
            // OnPropertyChanged maps it to the default.
            set => SetProperty(ref _httpDigestPort, value == 0 ? HttpDigestPortDefault : value, nameof(HttpDigestPort));
        }

        private TelreRexServer Server { get; }

        /// <summary>
        /// Order matters here. Properties are loaded before the watchers and the timer are
        /// attached. NatSettingsModel is created after InitPropertiesFrom, so that first load skips
        /// the NAT block and the model takes its values from the actual NAT settings instead.
        /// Throws ArgumentNullException when server is null.
        /// </summary>
        public VideoServerCommonSettings(TelreRexServer server)
        {
            Server = server ?? throw new ArgumentNullException(nameof(server));
            _settingsOriginal = Server.GetCommonSettings();
            // Each actual is a clone, so edits leave the original untouched and the two can be
            // compared with Equals.
            _settingsActual = _settingsOriginal.Clone();
            _timeSettingsOriginal = Server.GetTimeSettings();
            _timeSettingsActual = _timeSettingsOriginal.Clone();
            _snmpSettingsOriginal = Server.GetSNMPSettings();
            _snmpSettingsActual = _snmpSettingsOriginal.Clone();
            _authServerSettingsOriginal = Server.GetAuthServerSettings();
            _authServerSettingsActual = _authServerSettingsOriginal.Clone();
            _redirectToSafeRegionSettingsOriginal = Server.GetRedirectToSafeRegionSettings();
            _redirectToSafeRegionSettingsActual = _redirectToSafeRegionSettingsOriginal.Clone();
            _integrationDigestSettingsOriginal = Server.GetIntegrationDigestSettings();
            _integrationDigestSettingsActual = _integrationDigestSettingsOriginal.Clone();
            _natSettingsOriginal = Server.GetNATSettings();
            _natSettingsActual = _natSettingsOriginal.Clone();
            _externalSystemsSettingsOriginal = Server.GetExternalSystemsSettings();
            _externalSystemsSettingsActual = _externalSystemsSettingsOriginal.Clone();

            Version = _settingsActual.ServerVersion;
            SerialNumber = _settingsActual.SerialNumber;
            IPChannelsCountMax = _settingsActual.IPChannelsCountMax;

            // These support flags depend on the server version and are set once. They have no case
            // in OnPropertyChanged, so setting them only raises the notification.
            IsAuthServerSupported = TelreRexServerFeatures.IsAuthServerSupported(server.Version);
            IsIntegrationDigestSettingsSupported = TelreRexServerFeatures.IsIntegrationSettingsSupported(server.Version);
            IsNATSupported = TelreRexServerFeatures.IsNATSettingsSupported(server.Version);

            // RTSP port editing needs both a supported server version and the integration API
            // flag in the server's API features.
            IsRtspPortSupported = TelreRexServerFeatures.IsRtspPortSupported(server.Version) && server.Settings.ApiFeatures.HasFlag(DominationApiFeatures.IntegrationApi);
            IsDisableWebInterfaceSupported = TelreRexServerFeatures.IsDisableWebInterfaceSupported(server.Version);

            // Runs under the ignore monitor, so loading these values neither copies them back into
            // the actual objects nor marks anything as unsaved.
            InitPropertiesFrom(_settingsActual, _timeSettingsActual, _snmpSettingsActual, _authServerSettingsActual, _redirectToSafeRegionSettingsActual, _integrationDigestSettingsActual, _natSettingsActual, _externalSystemsSettingsActual);

            _watchers = new IPropertyWatcher[]
            {
                CommonSettings.CreateWatcher(server),
                TelreRex.ServerTimeSettings.CreateWatcher(server),
                SNMPSettings.CreateWatcher(server),
                TelreRex.Settings.AuthServerSettings.CreateWatcher(server),
                TelreRex.Settings.RedirectToSafeRegionSettings.CreateWatcher(server),
                TelreRex.Settings.IntegrationDigestSettings.CreateWatcher(server),
                TelreRex.Settings.NATSettings.CreateWatcher(server),
                TelreRex.Settings.IntegrationSettings.CreateWatcher(server)
            };

            // The second argument passes whether the server version supports excluded subnets.
            NatSettingsModel = new NatSettingsModel(_natSettingsActual, TelreRexServerFeatures.IsExcludeSubnetsSupported(server.Version));
            // NAT edits reach _natSettingsActual through this handler. It is attached only after
            // the model is built.
            NatSettingsModel.PropertyChanged += NatSettingsModelPropertyChanged;

            foreach (var watcher in _watchers)
            {
                watcher.PropertyChanged += WatcherOnPropertyChanged;
            }

            // The first tick comes after one second, so the explicit OnTick call below fills
            // DateTime immediately.
            _timer = new System.Threading.Timer(OnTick, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
            OnTick(null);
        }

        /// <summary>
        /// The token increments _ignorePropertyChangedCounter when created and decrements it when
        /// disposed. Interlocked keeps the count exact if monitors overlap across threads.
        /// </summary>
        private IDisposable CreateIgnorePropertyChangedMonitor()
        {
            return new Catel.DisposableToken(
                this,
                _ => Interlocked.Increment(ref _ignorePropertyChangedCounter),
                _ => Interlocked.Decrement(ref _ignorePropertyChangedCounter),
                null);
        }

        /// <summary>
        /// Copies every settings object into the bindable properties inside the ignore monitor.
        /// Each setter still raises PropertyChanged for bindings, but OnPropertyChanged returns
        /// before writing back. Called by the constructor and again by SaveAsync with the saved
        /// results.
        /// </summary>
        private void InitPropertiesFrom(
            CommonSettings commonSettings,
            TelreRex.ServerTimeSettings timeSettings,
            SNMPSettings snmpSettings,
            AuthServerSettings authServerSettings,
            RedirectToSafeRegionSettings redirectToSafeRegionSettings,
            IntegrationDigestSettings integrationDigestSettings,
            NATSettings natSettings,
            ExternalSystemsSettings externalSystemsSettings)
        {
            using (CreateIgnorePropertyChangedMonitor())
            {
                Name = commonSettings.ServerName;
                IPChannelsCount = commonSettings.IPChannelsCount;

                NtpServerAddress = timeSettings.NtpServerAddress;
                TimezoneOffset = timeSettings.TimezoneOffset;

                IsSNMPExist = snmpSettings.IsExist;
                IsSNMPEnabled = snmpSettings.IsEnabled;
                SNMPTrapAddress = snmpSettings.TrapIP;
                SNMPTrapPort = snmpSettings.TrapPort;

                IsAuthServerEnabled = authServerSettings.IsEnabled;
                AuthServerAddress = authServerSettings.Address;
                AuthServerPort = authServerSettings.Port;

                RedirectToSafeRegionEndpoint = redirectToSafeRegionSettings.Endpoint;

                // A stored port of 0 is shown as HttpDigestPortDefault by the setter.
                HttpDigestPort = integrationDigestSettings.HttpDigestPort;

                // NatSettingsModel is still null during the constructor's call. Unlike
                // OnPropertyChanged, the handler behind these assignments does not consult the
                // ignore counter.
                if (NatSettingsModel != null)
                {
                    NatSettingsModel.IsEnabled = natSettings.IsEnabled;
                    NatSettingsModel.Address = natSettings.Address;
                    NatSettingsModel.RtspPort = natSettings.RtspPort;
                    NatSettingsModel.HttpPort = natSettings.HttpPort;
                    NatSettingsModel.ExcludeSubnets = natSettings.ExcludeSubnets;
                }

                // Goes through the RtspPort setter, so a stored 0 is shown as 7005.
                RtspPort = externalSystemsSettings.RtspPort;
                DisableWebInterface = externalSystemsSettings.DisableWebInterface;
            }
        }

        /// <summary>
        /// Matches event names against NATSettings property names, so the model's properties must
        /// keep those names for edits to reach _natSettingsActual. Any other name is ignored.
        /// </summary>
        private void NatSettingsModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(TelreRex.Settings.NATSettings.IsEnabled):
                    _natSettingsActual.IsEnabled = NatSettingsModel.IsEnabled;
                    CheckForUnsavedChanges();
                    break;
                case nameof(TelreRex.Settings.NATSettings.Address):
                    _natSettingsActual.Address = NatSettingsModel.Address;
                    CheckForUnsavedChanges();
                    break;
                case nameof(TelreRex.Settings.NATSettings.RtspPort):
                    _natSettingsActual.RtspPort = NatSettingsModel.RtspPort;
                    CheckForUnsavedChanges();
                    break;
                case nameof(TelreRex.Settings.NATSettings.HttpPort):
                    _natSettingsActual.HttpPort = NatSettingsModel.HttpPort;
                    CheckForUnsavedChanges();
                    break;
                case nameof(TelreRex.Settings.NATSettings.ExcludeSubnets):
                    _natSettingsActual.ExcludeSubnets = NatSettingsModel.ExcludeSubnets;
                    CheckForUnsavedChanges();
                    break;
            }
        }

        /// <summary>
        /// Each watcher is detached before it is disposed, so no later notification reaches
        /// CheckForExternalChanges. Disposing the timer stops the clock updates.
        /// </summary>
        public void Dispose()
        {
            foreach (var watcher in _watchers)
            {
                watcher.PropertyChanged -= WatcherOnPropertyChanged;
                watcher.Dispose();
            }
            _timer.Dispose();
        }

        /// <summary>
        /// Sends seven settings objects to the server concurrently, and each task stores the
        /// server's returned object as the new actual. Integration digest settings follow
        /// afterwards, and only on supporting servers. If any apply fails, WhenAll rethrows and the
        /// originals, flags and properties stay as they were, while actuals whose apply already
        /// finished hold the server's result.
        /// </summary>
        public async Task SaveAsync(Action<string>? trace, CancellationToken cancellationToken, bool suppressReconnection = false)
        {
            // StartNew with an async lambda yields a task of a task. Unwrap returns the inner one,
            // so WhenAll waits until each apply has finished, not merely started. The token given
            // to StartNew also cancels a task that has not begun.
            await Task.WhenAll(new Task[]
            {
                Task.Factory.StartNew(async () =>
                {
                    var result = await Server.ApplySettingsAsync(_settingsActual, trace, suppressReconnection, cancellationToken);
                    return _settingsActual = result;
                }, cancellationToken).Unwrap(),
                Task.Factory.StartNew(async () =>
                {
                    var result = await Server.ApplySettingsAsync(_timeSettingsActual, trace, suppressReconnection, cancellationToken);
                    return _timeSettingsActual = result;
                }, cancellationToken).Unwrap(),
                Task.Factory.StartNew(async () =>
                {
                    var result = await Server.ApplySettingsAsync(_snmpSettingsActual, trace, suppressReconnection, cancellationToken);
                    return _snmpSettingsActual = result;
                }, cancellationToken).Unwrap(),
                Task.Factory.StartNew(async () =>
                {
                    var result = await Server.ApplySettingsAsync(_authServerSettingsActual, trace, suppressReconnection, cancellationToken);
                    return _authServerSettingsActual = result;
                }, cancellationToken).Unwrap(),
                Task.Factory.StartNew(async () =>
                {
                    var result = await Server.ApplySettingsAsync(_redirectToSafeRegionSettingsActual, trace, suppressReconnection, cancellationToken);
                    return _redirectToSafeRegionSettingsActual = result;
                }, cancellationToken).Unwrap(),
                Task.Factory.StartNew(async () =>
                {
                    var result = await Server.ApplySettingsAsync(_natSettingsActual, trace, suppressReconnection, cancellationToken);
                    return _natSettingsActual = result;
                }, cancellationToken).Unwrap(),
                Task.Factory.StartNew(async () =>
                {
                    var result = await Server.ApplySettingsAsync(_externalSystemsSettingsActual, trace, suppressReconnection, cancellationToken);
                    return _externalSystemsSettingsActual = result;
                }, cancellationToken).Unwrap()
            }).ConfigureAwait(false);

            // Applied on its own after the others and skipped when the server version lacks
            // support; in that case the actual keeps its edited values.
            if (IsIntegrationDigestSettingsSupported)
            {
                _integrationDigestSettingsActual = await Server.ApplySettingsAsync(_integrationDigestSettingsActual, trace, suppressReconnection, cancellationToken);
            }

            // The returned objects become the new originals. They are cloned, so later edits to
            // the actuals still show up as differences.
            _settingsOriginal = _settingsActual.Clone();
            _timeSettingsOriginal = _timeSettingsActual.Clone();
            _snmpSettingsOriginal = _snmpSettingsActual.Clone();
            _authServerSettingsOriginal = _authServerSettingsActual.Clone();
            _redirectToSafeRegionSettingsOriginal = _redirectToSafeRegionSettingsActual.Clone();
            _integrationDigestSettingsOriginal = _integrationDigestSettingsActual.Clone();
            _natSettingsOriginal = _natSettingsActual.Clone();
            _externalSystemsSettingsOriginal = _externalSystemsSettingsActual.Clone();

            // Because of ConfigureAwait(false) above, these assignments and the PropertyChanged
            // events they raise may run on a thread pool thread rather than in the caller's
            // context.
            HasUnsavedChanges = HasExternalChanges = RebootRequired = false;
            InitPropertiesFrom(_settingsActual, _timeSettingsActual, _snmpSettingsActual, _authServerSettingsActual, _redirectToSafeRegionSettingsActual, _integrationDigestSettingsActual, _natSettingsActual, _externalSystemsSettingsActual);
        }

        /// <summary>
        /// Called by the timer on a thread pool thread, and also by SetDateTime and the
        /// constructor. Any exception while reading the server clock is swallowed and the tick is
        /// skipped, because an exception escaping a timer callback would end the process.
        /// </summary>
        private void OnTick(object? state)
        {
            DateTime currentCorrectedTime;
            try
            {
                currentCorrectedTime = Server.Time + _timeSettingsActual.TimeOffset;
            }
            catch (Exception)
            {
                return;
            }
            SetProperty(ref _dateTime, currentCorrectedTime, nameof(DateTime));
        }

        /// <summary>
        /// Central hook for every SetProperty in this class. While the ignore counter is above
        /// zero, it only notifies. Otherwise it copies the changed value into the matching actual
        /// settings object and recomputes the unsaved flags before notifying. Properties without a
        /// case, such as the support flags, DateTime and the change flags, only notify, so setting
        /// HasUnsavedChanges here does not recurse.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            if (_ignorePropertyChangedCounter > 0)
            {
                base.OnPropertyChanged(propertyName);
                return;
            }

            switch (propertyName)
            {
                case nameof(Name):
                    _settingsActual.ServerName = Name;
                    CheckForUnsavedChanges();
                    break;
                case nameof(IPChannelsCount):
                    _settingsActual.IPChannelsCount = IPChannelsCount;
                    CheckForUnsavedChanges();
                    break;
                case nameof(NtpServerAddress):
                    _timeSettingsActual.NtpServerAddress = NtpServerAddress;
                    CheckForUnsavedChanges();
                    break;
                case nameof(TimezoneOffset):
                    _timeSettingsActual.TimezoneOffset = TimezoneOffset;
                    CheckForUnsavedChanges();
                    break;
                case nameof(IsSNMPEnabled):
                    _snmpSettingsActual.IsEnabled = IsSNMPEnabled;
                    CheckForUnsavedChanges();
                    break;
                case nameof(SNMPTrapAddress):
                    _snmpSettingsActual.TrapIP = SNMPTrapAddress;
                    CheckForUnsavedChanges();
                    break;
                case nameof(SNMPTrapPort):
                    _snmpSettingsActual.TrapPort = SNMPTrapPort;
                    CheckForUnsavedChanges();
                    break;
                case nameof(IsAuthServerEnabled):
                    _authServerSettingsActual.IsEnabled = IsAuthServerEnabled;
                    CheckForUnsavedChanges();
                    break;
                case nameof(AuthServerAddress):
                    _authServerSettingsActual.Address = AuthServerAddress;
                    CheckForUnsavedChanges();
                    break;
                case nameof(AuthServerPort):
                    _authServerSettingsActual.Port = AuthServerPort;
                    CheckForUnsavedChanges();
                    break;
                case nameof(RedirectToSafeRegionEndpoint):
                    _redirectToSafeRegionSettingsActual.Endpoint = RedirectToSafeRegionEndpoint;
                    CheckForUnsavedChanges();
                    break;
                case nameof(HttpDigestPort):
                    _integrationDigestSettingsActual.HttpDigestPort = HttpDigestPort ?? HttpDigestPortDefault;
                    CheckForUnsavedChanges();
                    break;
                case nameof(RtspPort):
                    _externalSystemsSettingsActual.RtspPort = RtspPort ?? RtspPortDefault;
                    CheckForUnsavedChanges();
                    break;
                case nameof(DisableWebInterface):
                    _externalSystemsSettingsActual.DisableWebInterface = DisableWebInterface;
                    CheckForUnsavedChanges();
                    break;
            }

            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// A change in any watcher, whatever the property, triggers a full re-read of all eight
        /// settings.
        /// </summary>
        private void WatcherOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            CheckForExternalChanges();
        }

        /// <summary>
        /// Compares fresh server reads with the originals, not the actuals. The user's own unsaved
        /// edits therefore never set this flag; only server values that differ from what was last
        /// loaded or saved do. Each call makes eight server reads.
        /// </summary>
        private void CheckForExternalChanges()
        {
            var commonSettings = Server.GetCommonSettings();
            var time = Server.GetTimeSettings();
            var snmp = Server.GetSNMPSettings();
            var authServer = Server.GetAuthServerSettings();
            var redirect = Server.GetRedirectToSafeRegionSettings();
            var integrationDigest = Server.GetIntegrationDigestSettings();
            var nat = Server.GetNATSettings();
            var externalSystems = Server.GetExternalSystemsSettings();

            HasExternalChanges =
                !_settingsOriginal.Equals(commonSettings) ||
                !_timeSettingsOriginal.Equals(time) ||
                !_snmpSettingsOriginal.Equals(snmp) ||
                !_redirectToSafeRegionSettingsOriginal.Equals(redirect) ||
                !_authServerSettingsOriginal.Equals(authServer) ||
                !_integrationDigestSettingsOriginal.Equals(integrationDigest) ||
                !_natSettingsOriginal.Equals(nat) ||
                !_externalSystemsSettingsOriginal.Equals(externalSystems);
        }

        /// <summary>
        /// True when any actual differs from its original by Equals, so reverting an edit clears it
        /// again.
        /// </summary>
        private void CheckForUnsavedChanges()
        {
            HasUnsavedChanges =
                !_settingsOriginal.Equals(_settingsActual) ||
                !_timeSettingsOriginal.Equals(_timeSettingsActual) ||
                !_snmpSettingsOriginal.Equals(_snmpSettingsActual) ||
                !_redirectToSafeRegionSettingsOriginal.Equals(_redirectToSafeRegionSettingsActual) ||
                !_authServerSettingsOriginal.Equals(_authServerSettingsActual) ||
                !_integrationDigestSettingsOriginal.Equals(_integrationDigestSettingsActual) ||
                !_natSettingsOriginal.Equals(_natSettingsActual) ||
                !_externalSystemsSettingsOriginal.Equals(_externalSystemsSettingsActual);

            // Example: an original IPChannelsCount of 16 edited to 24 sets RebootRequired, and
            // setting it back to 16 clears it. No other setting affects this flag.
            RebootRequired = !(_settingsOriginal.IPChannelsCount == _settingsActual.IPChannelsCount);
        }
    }
}
