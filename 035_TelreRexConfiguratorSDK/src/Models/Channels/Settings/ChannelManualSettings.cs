/*
 * Holds the editable manual settings of one camera channel and tracks how far they differ from the
 * settings stored on the server. The constructor loads a baseline snapshot from the server and
 * clones it into a working copy, then fills the bindable properties from that copy. Later property
 * changes are routed through OnPropertyChanged, which writes each edited value back into the
 * working copy and recomputes HasUnsavedChanges by comparing it with the baseline. A watcher on
 * the channel rebuilds a fresh snapshot whenever it fires and sets HasExternalChanges. SaveAsync
 * pushes the working copy to the server and makes the result the new baseline.
 */
namespace TelreRex.Configurator.SDK.Models.Channels.Settings
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    using Catel;
    using Catel.Reflection;
    using PropertyChanged;
    using NoWeavingAttribute = PropertyChanged.DoNotNotifyAttribute;

    using TelreRex;
    using TelreRex.IPCamsDesc;
    using TelreRex.Settings.Onvif;

    using Settings = TelreRex.Settings;

    /// <summary>
    /// The nullable bool and int properties ignore null assignments, so a null from a binding never
    /// clears a stored value; the bool ones are also clamped to what the camera model supports.
    /// </summary>
    public class ChannelManualSettings : NotifyObject, IChannelManualSettings
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelManualSettings"/> class.
        /// </summary>
        /// <param name="channel">The owner channel.</param>
        /// <param name="modelsDescriptions">The models descriptions.</param>
        /// <param name="getOnvifConnectionPointSettings">Gets the onvif connection settings of a channel.</param>
        /// <param name="reporter">The settings reporter.</param>
        /// <exception cref="System.ArgumentNullException">
        /// channel
        /// or
        /// modelsDescriptions
        /// or
        /// getOnvifConnectionPointSettings
        /// or
        /// reporter
        /// </exception>
        public ChannelManualSettings(
            TelreRexChannel channel,
            ICameraModelDescriptionsService modelsDescriptions,
            Func<TelreRexChannel, OnvifConnectionPointInfo> getOnvifConnectionPointSettings,
            IChannelManualSettingsReporter reporter)
        {
            Channel =
                channel
                ?? throw new ArgumentNullException(nameof(channel));

            _modelsDescriptions =
                modelsDescriptions
                ?? throw new ArgumentNullException(nameof(modelsDescriptions));

            _getOnvifConnectionPointSettings =
                getOnvifConnectionPointSettings
                ?? throw new ArgumentNullException(nameof(getOnvifConnectionPointSettings));

            _reporter =
                reporter
                ?? throw new ArgumentNullException(nameof(reporter));

            // ServerVersion must be set before InitPropertiesFrom runs, because the bidirectional
            // audio values and support flag are derived from it.
            ServerVersion = Channel.Server.Version;

            // The baseline is built from the channel, with callbacks for the camera credential and
            // the on-camera PTZ settings, so building it may reach the camera over ONVIF.
            _settingsOriginal =
                Settings.IpCameraModelSettingsOnServer.Create(
                    Channel,
                    _modelsDescriptions,
                    GetCamCredential,
                    GetOnCameraSettings);

            // The working copy is a clone, so edits to it never touch the baseline that Equals
            // compares against.
            _settingsActual = _settingsOriginal.Clone();

            InitPropertiesFrom(_settingsActual);

            // The watcher is subscribed last, so its first notification can only arrive after both
            // snapshots and all properties are ready.
            _watcher = Settings.IpCameraModelSettingsOnServer.CreateWatcher(Channel);
            _watcher.PropertyChanged += WatcherOnPropertyChanged;
        }

        /// <summary>
        /// Reads the connection point on every call, so the credential always reflects the
        /// channel's current login and password rather than values captured at construction.
        /// </summary>
        private Settings.Credential GetCamCredential(TelreRexChannel channel)
        {
            var onvifSettings = _getOnvifConnectionPointSettings.Invoke(channel);
            return new Settings.Credential(
                onvifSettings.Login,
                onvifSettings.Password);
        }

        #endregion Constructors

        #region Properties

        [NoWeaving]
        public CameraModelDescription BaseModel
        {
            get => _baseModel;
            private set => SetProperty(ref _baseModel, value);
        }

        [NoWeaving]
        public bool IsMJpegSupported
        {
            get => _isMJpegSupported;
            private set => SetProperty(ref _isMJpegSupported, value);
        }

        [NoWeaving]
        public bool CanUseMJpeg
        {
            get => _canUseMJpeg;
            private set => SetProperty(ref _canUseMJpeg, value);
        }

        /// <summary>
        /// Assigning true stores true only if the model supports MJPEG and the bidirectional audio
        /// constraints still allow it; for example, if IsMJpegSupported is true but CanUseMJpeg is
        /// false, the stored value becomes false.
        /// </summary>
        [NoWeaving]
        public bool? UseMJpeg
        {
            get => _useMJpeg;
            set
            {
                if (value != null)
                {
                    SetProperty(ref _useMJpeg, value.Value && IsMJpegSupported && CanUseMJpeg);
                }
            }
        }

        [NoWeaving]
        public string Url1
        {
            get => _url1;
            set
            {
                SetProperty(ref _url1, value);
            }
        }

        [NoWeaving]
        public string Url2
        {
            get => _url2;
            set
            {
                SetProperty(ref _url2, value);
            }
        }

        /// <summary>
        /// Both URL flags are constant true here; this class holds a single working snapshot.
        /// </summary>
        bool IChannelManualSettings.AreUrl1TheSame => true;
        bool IChannelManualSettings.AreUrl2TheSame => true;

        [NoWeaving]
        public IReadOnlyList<IPCamURLDescription> PossibleUrls1
        {
            get => _possibleUrls1;
            private set => SetProperty(ref _possibleUrls1, value);
        }

        [NoWeaving]
        public IReadOnlyList<IPCamURLDescription> PossibleUrls2
        {
            get => _possibleUrls2;
            private set => SetProperty(ref _possibleUrls2, value);
        }

        /// <summary>
        /// After the support flag changes, the secondary stream flag is reassigned through its own
        /// setter, which clamps it to false when the second stream is no longer supported.
        /// </summary>
        [NoWeaving]
        public bool IsSecondStreamSupported
        {
            get => _isSecondStreamSupported;
            private set
            {
                SetProperty(ref _isSecondStreamSupported, value);

                IsSecondaryStreamEnabled = IsSecondStreamSupported ? IsSecondaryStreamEnabled : false;
            }
        }

        /// <summary>
        /// Assigning true keeps true only while IsSecondStreamSupported is true; otherwise false is
        /// stored.
        /// </summary>
        [NoWeaving]
        public bool? IsSecondaryStreamEnabled
        {
            get => _isSecondaryStreamEnabled;
            set
            {
                if (value != null)
                {
                    SetProperty(ref _isSecondaryStreamEnabled, value.Value && IsSecondStreamSupported);
                }
            }
        }

        [NoWeaving]
        public bool[] BidirectionalAudioPossibleValues
        {
            get => _bidirectionalAudioPossibleValues;
            private set => SetProperty(ref _bidirectionalAudioPossibleValues, value);
        }

        [NoWeaving]
        public bool IsBidirectionalAudioSupported
        {
            get => _isBidirectionalAudioSupported;
            private set => SetProperty(ref _isBidirectionalAudioSupported, value);
        }

        /// <summary>
        /// A value missing from BidirectionalAudioPossibleValues is dropped silently and the old
        /// value stays. For example, with possible values {false}, assigning true leaves the
        /// property unchanged. The possible values array must be set before this setter runs.
        /// </summary>
        [NoWeaving]
        public bool? IsBidirectionalAudioEnabled
        {
            get => _isBidirectionalAudioEnabled;
            set
            {
                if (value != null)
                {
                    if (BidirectionalAudioPossibleValues.Contains(value.Value))
                    {
                        SetProperty(ref _isBidirectionalAudioEnabled, value.Value);
                    }
                }
            }
        }

        [NoWeaving]
        public int? PortRTSP
        {
            get => _portRTSP;
            set
            {
                if (value != null)
                {
                    SetProperty(ref _portRTSP, value.Value);
                }
            }
        }

        [NoWeaving]
        public int? PortOnvif
        {
            get => _portOnvif;
            set
            {
                if (value != null)
                {
                    SetProperty(ref _portOnvif, value.Value);
                }
            }
        }

        /// <summary>
        /// These port flags are constant true, like the URL flags above.
        /// </summary>
        bool IChannelManualSettings.ArePortRTSPTheSame => true;
        bool IChannelManualSettings.ArePortForAudioTheSame => true;
        bool IChannelManualSettings.ArePortForDetectorTheSame => true;
        bool IChannelManualSettings.ArePortOnvifTheSame => true;

        [NoWeaving]
        public int? PortForDetector
        {
            get => _portForDetector;
            set
            {
                if (value != null)
                {
                    SetProperty(ref _portForDetector, value.Value);
                }
            }
        }

        [NoWeaving]
        public bool IsPortForAudioRequired
        {
            get => _isPortForAudioRequired;
            private set => SetProperty(ref _isPortForAudioRequired, value);
        }

        [NoWeaving]
        public int? PortForAudio
        {
            get => _portForAudio;
            set
            {
                if (value != null)
                {
                    SetProperty(ref _portForAudio, value.Value);
                }
            }
        }

        [NoWeaving]
        public bool[] UseTCPPossibleValues
        {
            get => _useTcpPossibleValues;
            private set => SetProperty(ref _useTcpPossibleValues, value);
        }

        /// <summary>
        /// As with bidirectional audio, only values listed in UseTCPPossibleValues are accepted, so
        /// that array must be assigned first.
        /// </summary>
        [NoWeaving]
        public bool? UseTCP
        {
            get => _useTcp;
            set
            {
                if (value != null)
                {
                    if (UseTCPPossibleValues.Contains(value.Value))
                    {
                        SetProperty(ref _useTcp, value.Value);
                    }
                }
            }
        }

        [NoWeaving]
        public int? Timeout
        {
            get => _timeout;
            set
            {
                if (value != null)
                {
                    SetProperty(ref _timeout, value.Value);
                }
            }
        }

        /// <summary>
        /// Constant true, like the other sameness flags.
        /// </summary>
        bool IChannelManualSettings.AreTimeoutTheSame => true;

        [NoWeaving]
        public bool IsAudioSupported
        {
            get => _isAudioSupported;
            private set => SetProperty(ref _isAudioSupported, value);
        }

        [NoWeaving]
        public bool? IsAudioEnabled
        {
            get => _isAudioEnabled;
            set
            {
                if (value != null)
                {
                    SetProperty(ref _isAudioEnabled, value.Value && IsAudioSupported);
                }
            }
        }

        [NoWeaving]
        public bool IsPTZSupported
        {
            get => _isPtzSupported;
            private set => SetProperty(ref _isPtzSupported, value);
        }

        [NoWeaving]
        public bool? IsPTZEnabled
        {
            get => _isPtzEnabled;
            set
            {
                if (value != null)
                {
                    SetProperty(ref _isPtzEnabled, value.Value && IsPTZSupported);
                }
            }
        }

        [NoWeaving]
        public int InPinsMaxCount
        {
            get => _inPinsMaxCount;
            private set => SetProperty(ref _inPinsMaxCount, value);
        }

        [NoWeaving]
        public int OutPinsMaxCount
        {
            get => _outPinsMaxCount;
            private set => SetProperty(ref _outPinsMaxCount, value);
        }

        [NoWeaving]
        public int? NumInPins
        {
            get => _numInPins;
            set
            {
                if (value != null)
                {
                    SetProperty(ref _numInPins, value.Value);
                }
            }
        }

        [NoWeaving]
        public int? NumOutPins
        {
            get => _numOutPins;
            set
            {
                if (value != null)
                {
                    SetProperty(ref _numOutPins, value.Value);
                }
            }
        }

        /// <summary>
        /// The private setter ignores null, like the public nullable setters.
        /// </summary>
        [NoWeaving]
        public bool? IsOnvif
        {
            get => _isOnvif;
            private set
            {
                if (value != null)
                {
                    SetProperty(ref _isOnvif, value.Value);
                }
            }
        }

        /// <summary>
        /// True when the working copy no longer equals the baseline; CheckForUnsavedChanges
        /// recomputes it and SaveAsync clears it.
        /// </summary>
        [NoWeaving]
        public bool HasUnsavedChanges
        {
            get => _hasUnsavedChanges;
            private set => SetProperty(ref _hasUnsavedChanges, value);
        }

        /// <summary>
        /// True when a snapshot rebuilt after a watcher notification differs from the baseline.
        /// </summary>
        [NoWeaving]
        public bool HasExternalChanges
        {
            get => _hasExternalChanges;
            private set => SetProperty(ref _hasExternalChanges, value);
        }

        public DominationVersion ServerVersion { get; }

        private TelreRexChannel Channel { get; }

        #endregion Properties

        #region Fields

        [NoWeaving]
        private CameraModelDescription _baseModel;

        [NoWeaving]
        private bool _isMJpegSupported, _canUseMJpeg, _useMJpeg;

        [NoWeaving]
        private string _url1, _url2;

        [NoWeaving]
        private IReadOnlyList<IPCamURLDescription> _possibleUrls1, _possibleUrls2;

        [NoWeaving]
        private bool _isSecondStreamSupported, _isSecondaryStreamEnabled;

        [NoWeaving]
        private bool[] _bidirectionalAudioPossibleValues;

        [NoWeaving]
        private bool _isBidirectionalAudioSupported, _isBidirectionalAudioEnabled;

        [NoWeaving]
        private int _portRTSP, _portOnvif;

        [NoWeaving]
        private int _portForDetector;

        [NoWeaving]
        private bool _isPortForAudioRequired;

        [NoWeaving]
        private int _portForAudio;

        [NoWeaving]
        private bool[] _useTcpPossibleValues;

        [NoWeaving]
        private bool _useTcp;

        [NoWeaving]
        private int _timeout;

        [NoWeaving]
        private bool _isAudioSupported, _isAudioEnabled, _isPtzSupported, _isPtzEnabled;

        [NoWeaving]
        private int _inPinsMaxCount, _outPinsMaxCount, _numInPins, _numOutPins;

        [NoWeaving]
        private bool _isOnvif;

        [NoWeaving]
        private bool _hasUnsavedChanges, _hasExternalChanges;

        [NoWeaving]
        private readonly ICameraModelDescriptionsService _modelsDescriptions;

        [NoWeaving]
        private readonly Func<TelreRexChannel, OnvifConnectionPointInfo> _getOnvifConnectionPointSettings;

        [NoWeaving]
        private readonly IChannelManualSettingsReporter _reporter;

        /// <summary>
        /// The original field is the last loaded or saved state. The actual field is the edited
        /// copy that SaveAsync sends.
        /// </summary>
        [NoWeaving]
        private Settings.IpCameraModelSettingsOnServer _settingsOriginal, _settingsActual;

        [NoWeaving]
        private readonly Settings.IPropertyWatcher _watcher;

        /// <summary>
        /// The counter is non-zero while a monitor from CreateIgnorePropertyChangedMonitor is
        /// alive. OnPropertyChanged then only forwards notifications and does not copy values into
        /// the working snapshot. A counter rather than a flag lets such scopes nest.
        /// </summary>
        private int _ignorePropertyChangedCounter;

        private IDisposable CreateIgnorePropertyChangedMonitor()
        {
            // Catel's DisposableToken runs the first action on creation and the second on Dispose,
            // so a using block increments and later decrements the counter with Interlocked.
            return new DisposableToken(
                this,
                _ => System.Threading.Interlocked.Increment(ref _ignorePropertyChangedCounter),
                _ => System.Threading.Interlocked.Decrement(ref _ignorePropertyChangedCounter));
        }

        /// <summary>
        /// Fills every bindable property from a snapshot while change mirroring is suppressed, so
        /// nothing is written back and the unsaved flag is not recomputed. Order matters here:
        /// support flags and possible value arrays are assigned before the values they clamp or
        /// filter. The UseTCP array is also used before the UseTCP value, because those setters
        /// read them.
        /// </summary>
        private void InitPropertiesFrom(Settings.IpCameraModelSettingsOnServer settings)
        {
            using (CreateIgnorePropertyChangedMonitor())
            {
                BaseModel = settings.BaseModel;
                IsMJpegSupported = settings.BaseModel.IsMJpegSupported;
                // CanUseMJpeg starts equal to model support and is narrowed later by
                // CheckBidirectionalAudioConstraints at the end of this method.
                CanUseMJpeg = IsMJpegSupported;

                var useMJpeg = settings.UseMJpeg;
                UseMJpeg = useMJpeg;

                Url1 = settings.Url;

                // The local value from the snapshot is used here, not the clamped UseMJpeg
                // property, so a stored MJPEG flag hides the second stream even if the model lacks
                // MJPEG support.
                IsSecondStreamSupported =
                    !useMJpeg && settings.BaseModel.PossibleUrls2.Count > 0;

                // Only whether the snapshot has a secondary URL is recorded here; the
                // IsSecondStreamSupported clamp can still force it to false.
                IsSecondaryStreamEnabled = !string.IsNullOrEmpty(settings.Url2);

                BidirectionalAudioPossibleValues =
                    settings.BaseModel.GetBidirectionalAudioPossibleValues(ServerVersion);

                // Support requires both that true is among the model's possible values and that
                // the server version passes the Onvif2 feature check.
                IsBidirectionalAudioSupported =
                    BidirectionalAudioPossibleValues.Contains(true)
                    &&
                    TelreRexServerFeatures.Onvif2(ServerVersion);

                IsBidirectionalAudioEnabled =
                    settings.IsBidirectionalAudioEnabled;

                Url2 = settings.Url2;

                // Both lists switch to the model's MJPEG URLs when MJPEG is in use, otherwise to
                // the RTSP lists.
                PossibleUrls1 =
                    useMJpeg
                        ? settings.BaseModel.PossibleUrlsMJpeg
                        : settings.BaseModel.PossibleUrls;
                PossibleUrls2 =
                    useMJpeg
                        ? settings.BaseModel.PossibleUrlsMJpeg
                        : settings.BaseModel.PossibleUrls2;
                PortRTSP =
                    settings.PortRTSP;
                // A stored audio port of 0 is shown as 80 instead.
                PortForAudio =
                    settings.PortForAudio != 0
                        ? settings.PortForAudio
                        : 80;
                PortForDetector =
                    settings.PortForDetector;
                PortOnvif =
                    settings.PortOnvif;
                // The full {false, true} set is installed before UseTCP is assigned;
                // CheckBidirectionalAudioConstraints below may narrow it.
                UseTCPPossibleValues =
                    new bool[] { false, true };
                UseTCP =
                    settings.UseTcp;
                Timeout =
                    settings.Timeout;

                IsAudioSupported =
                    settings.BaseModel.IsSoundSupported;
                IsAudioEnabled =
                    settings.IsSoundEnabled;
                IsPTZSupported =
                    settings.BaseModel.IsPtzSupported;
                IsPTZEnabled =
                    settings.IsPtzEnabled;

                InPinsMaxCount =
                    settings.BaseModel.MaxInPins;
                OutPinsMaxCount =
                    settings.BaseModel.MaxOutPins;
                NumInPins =
                    settings.NumInPins;
                NumOutPins =
                    settings.NumOutPins;

                IsOnvif =
                    settings.IsOnvif();

                // Runs last so the constraints can override UseMJpeg, CanUseMJpeg and UseTCP after
                // all plain values are in place.
                CheckBidirectionalAudioConstraints(settings);
            }
        }

        #endregion Fields

        #region IDisposable implementation

        public void Dispose()
        {
            // The handler is detached before the watcher is disposed, so no notification reaches
            // this object during or after disposal.
            _watcher.PropertyChanged -= WatcherOnPropertyChanged;
            _watcher.Dispose();
        }

        #endregion IDisposable implementation

        #region Public methods

        public async Task SaveAsync(
            Action<string> trace,
            CancellationToken cancellationToken,
            bool suppressReconnection = false)
        {
            var server = Channel.Server;

            // Watcher notifications are suppressed while the server applies the settings. This
            // keeps the save itself from being reported as an external change.
            using (_watcher.IgnoreChanges())
            {
                var appliedSettings =
                    await server.ApplySettingsAsync(
                        _settingsActual,
                        trace,
                        suppressReconnection,
                        cancellationToken)
                            .ConfigureAwait(false);

                // The server's returned settings replace the working copy, so any values the
                // server adjusted become the new state.
                _settingsActual = appliedSettings;
            }

            // The baseline becomes a clone of the saved settings, so later edits again start from
            // no differences.
            _settingsOriginal = _settingsActual.Clone();

            HasUnsavedChanges =
                HasExternalChanges =
                false;

            // Properties are refreshed from the saved copy, under suppression, so they show what
            // the server accepted.
            InitPropertiesFrom(_settingsActual);

            var onvifSettings = _getOnvifConnectionPointSettings.Invoke(Channel);

            // Camera configuration for bidirectional audio runs after the save is already
            // recorded. A failure here is passed to the reporter and not rethrown, so the settings
            // stay marked as saved.
            try
            {
                await _settingsActual
                    .ConfigCameraForBidirectionalAudio(
                        Channel,
                        onvifSettings.Login,
                        onvifSettings.Password,
                        cancellationToken);
            }
            catch(Exception exc)
            {
                _reporter.OnConfigCameraForBidirectionalAudioError(exc);
            }
        }

        /// <summary>
        /// Applies a camera model to the working copy. Credentials from the model are converted to
        /// the SDK Credential type before being handed to the caller. Properties are then refreshed
        /// and the unsaved flag recomputed against the unchanged baseline.
        /// </summary>
        public void CopyFrom(
            CameraModelDescription cameraModel,
            Action<Credential> setCredentials)
        {
            _settingsActual.CopyFrom(
                cameraModel,
                ServerVersion,
                credential => setCredentials(new Credential(credential.Login, credential.Password)));

            InitPropertiesFrom(_settingsActual);

            CheckForUnsavedChanges();
        }

        /// <summary>
        /// Same flow as CopyFrom, but switches the working copy to the unknown ONVIF model.
        /// </summary>
        public void SetModelToUnknowOnvif()
        {
            _settingsActual.SetModelToUnknowOnvif();

            InitPropertiesFrom(_settingsActual);

            CheckForUnsavedChanges();
        }

        /// <summary>
        /// Takes values discovered over ONVIF into the baseline first, then clones it into the
        /// working copy. The bindable properties are then assigned without suppression, so each
        /// change is mirrored into the working copy through OnPropertyChanged. The HTTP port feeds
        /// both the detector and the audio port.
        /// </summary>
        public void GrabPropertiesFrom(IChannelOnvifSettings onvifSettings)
        {
            // A missing URL description becomes an empty string, so the snapshot never receives
            // null.
            _settingsOriginal.Url = onvifSettings.Url1?.Uri ?? string.Empty;
            _settingsOriginal.Url2 = onvifSettings.Url2?.Uri ?? string.Empty;

            _settingsOriginal.PortRTSP = onvifSettings.PortRTSP;
            _settingsOriginal.PortForDetector = onvifSettings.PortHTTP;
            _settingsOriginal.PortForAudio = onvifSettings.PortHTTP;
            _settingsOriginal.UseTcp = onvifSettings.UseTCP;
            _settingsOriginal.Timeout = onvifSettings.Timeout;

            _settingsOriginal.IsPtzEnabled = onvifSettings.IsPTZEnabled;

            _settingsOriginal.NumInPins = onvifSettings.NumInPins;
            _settingsOriginal.NumOutPins = onvifSettings.NumOutPins;

            _settingsActual = _settingsOriginal.Clone();

            Url1 = onvifSettings.Url1?.Uri ?? string.Empty;
            // The secondary stream flag is assigned between the two URLs, and it is only stored as
            // true if the second stream is supported. Through OnPropertyChanged it decides whether
            // the working copy's Url2 is a candidate or empty.
            IsSecondaryStreamEnabled = onvifSettings.IsSecondaryStreamEnabled;
            Url2 = onvifSettings.Url2?.Uri ?? string.Empty;

            PortRTSP = onvifSettings.PortRTSP;
            PortForDetector = onvifSettings.PortHTTP;
            PortForAudio = onvifSettings.PortHTTP;

            UseTCP = onvifSettings.UseTCP;
            Timeout = onvifSettings.Timeout;

            IsPTZEnabled = onvifSettings.IsPTZEnabled;

            NumInPins = onvifSettings.NumInPins;
            NumOutPins = onvifSettings.NumOutPins;
        }

        #endregion Public methods

        #region Overriden methods

        /// <summary>
        /// Central mirror from bindable properties to the working snapshot. It is skipped while the
        /// ignore counter is positive. Each case copies the new value into the working copy,
        /// ignoring null, and recomputes HasUnsavedChanges. Properties not listed, including the
        /// flags themselves, are only forwarded. Setters called from inside a case re-enter this
        /// method for their own property.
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
                // Switching MJPEG changes the URL lists, the second stream support, the default
                // Url1 (first entry of the new list, or empty when the list is empty) and the RTSP
                // port. The port comes from the model's HTTP port when MJPEG is on.
                case nameof(UseMJpeg):
                    if (UseMJpeg.HasValue)
                    {
                        var useMJpeg = UseMJpeg.Value;

                        _settingsActual.UseMJpeg = useMJpeg;

                        PossibleUrls1 =
                            useMJpeg
                                ? _settingsActual.BaseModel.PossibleUrlsMJpeg
                                : _settingsActual.BaseModel.PossibleUrls;
                        PossibleUrls2 =
                            useMJpeg
                                ? _settingsActual.BaseModel.PossibleUrlsMJpeg
                                : _settingsActual.BaseModel.PossibleUrls2;

                        // When MJPEG is turned on this clears the second stream support, and the
                        // setter of IsSecondStreamSupported in turn forces
                        // IsSecondaryStreamEnabled to false.
                        IsSecondStreamSupported =
                            !useMJpeg && _settingsActual.BaseModel.PossibleUrls2.Count > 0;

                        var url = useMJpeg
                                    ? _settingsActual.BaseModel.PossibleUrlsMJpeg.FirstOrDefault()
                                    : _settingsActual.BaseModel.PossibleUrls.FirstOrDefault();

                        Url1 = url?.Url ?? string.Empty;

                        PortRTSP = useMJpeg ? _settingsActual.BaseModel.PortHTTP : _settingsActual.BaseModel.PortRTSP;

                        IsOnvif = _settingsActual.IsOnvif();

                        CheckForUnsavedChanges();
                    }
                    break;

                case nameof(Url1):
                    _settingsActual.Url = Url1;
                    CheckForUnsavedChanges();
                    break;


                // Url2 and the enable flag share one rule: when enabled, the working copy gets
                // GetUrl2Candidate(); when disabled, it gets an empty string. For example, turning
                // the flag off keeps the Url2 property text but stores an empty Url2 in the
                // snapshot.
                case nameof(Url2):
                case nameof(IsSecondaryStreamEnabled):
                    if (IsSecondaryStreamEnabled != null)
                    {
                        _settingsActual.Url2 =
                            IsSecondaryStreamEnabled.Value
                                ? GetUrl2Candidate()
                                : string.Empty;

                        CheckForUnsavedChanges();
                    }
                    break;

                case nameof(IsBidirectionalAudioEnabled):
                    if (IsBidirectionalAudioEnabled != null)
                    {
                        _settingsActual.IsBidirectionalAudioEnabled =
                            IsBidirectionalAudioEnabled.Value;

                        // Toggling bidirectional audio re-evaluates the constraints on the working
                        // copy. That can force UseMJpeg off and narrow or reset UseTCP before the
                        // unsaved flag is computed.
                        CheckBidirectionalAudioConstraints(_settingsActual);

                        CheckForUnsavedChanges();
                    }
                    break;

                case nameof(PortRTSP):
                    if (PortRTSP != null)
                    {
                        _settingsActual.PortRTSP = PortRTSP.Value;
                        CheckForUnsavedChanges();
                    }
                    break;

                case nameof(PortOnvif):
                    if (PortOnvif != null)
                    {
                        _settingsActual.PortOnvif = PortOnvif.Value;
                        CheckForUnsavedChanges();
                    }
                    break;

                case nameof(PortForAudio):
                    if (PortForAudio != null)
                    {
                        _settingsActual.PortForAudio = PortForAudio.Value;
                        CheckForUnsavedChanges();
                    }
                    break;

                case nameof(PortForDetector):
                    if (PortForDetector != null)
                    {
                        _settingsActual.PortForDetector = PortForDetector.Value;

                        CheckForUnsavedChanges();

                        // For models flagged IsCubeFemto, the detector port is copied into
                        // PortRTSP. That assignment re-enters this method and updates the working
                        // copy's RTSP port as well.
                        if (_settingsActual.BaseModel.IsCubeFemto)
                        {
                            PortRTSP = PortForDetector.Value;
                        }
                    }
                    break;

                case nameof(UseTCP):
                    if (UseTCP != null)
                    {
                        _settingsActual.UseTcp = UseTCP.Value;
                        CheckForUnsavedChanges();
                    }
                    break;

                case nameof(Timeout):
                    if (Timeout != null)
                    {
                        _settingsActual.Timeout = Timeout.Value;
                        CheckForUnsavedChanges();
                    }
                    break;

                case nameof(IsAudioEnabled):
                    if (IsAudioEnabled != null)
                    {
                        _settingsActual.IsSoundEnabled = IsAudioEnabled.Value;
                        CheckForUnsavedChanges();
                    }
                    break;

                case nameof(IsPTZEnabled):
                    if (IsPTZEnabled != null)
                    {
                        _settingsActual.IsPtzEnabled = IsPTZEnabled.Value;
                        CheckForUnsavedChanges();
                    }
                    break;

                case nameof(NumInPins):
                    if (NumInPins != null)
                    {
                        _settingsActual.NumInPins = NumInPins.Value;
                        CheckForUnsavedChanges();
                    }
                    break;

                case nameof(NumOutPins):
                    if (NumOutPins != null)
                    {
                        _settingsActual.NumOutPins = NumOutPins.Value;
                        CheckForUnsavedChanges();
                    }
                    break;
            }

            // Base notification always runs, after the working copy is updated, so listeners see a
            // consistent snapshot.
            base.OnPropertyChanged(propertyName);
        }

        #endregion Overriden methods

        #region Private methods

        /// <summary>
        /// Asks the snapshot which MJPEG, TCP and audio port options the bidirectional audio
        /// setting allows, then applies them to the properties. The UseMJpeg and UseTCP setters
        /// clamp or filter as usual, and during InitPropertiesFrom these assignments are not
        /// mirrored.
        /// </summary>
        private void CheckBidirectionalAudioConstraints(Settings.IpCameraModelSettingsOnServer settings)
        {
            settings.CheckBidirectionalAudioConstraints(
                out bool canUseMJpeg,
                out var useTcpValues,
                out bool isPortForAudioRequired);

            if (!canUseMJpeg)
            {
                // force url to rtsp.
                UseMJpeg = false;
            }

            // This check reads the possible values that are still in place before the new set is
            // assigned below.
            if (!UseTCPPossibleValues.Contains(false))
            {
                // force use rtp over tcp.
                UseTCP = true;
            }

            CanUseMJpeg = canUseMJpeg;
            UseTCPPossibleValues = useTcpValues;

            if (UseTCP != null)
            {
                // If the current UseTCP is not in the new set, it is replaced by the first allowed
                // value, or false when the set is empty.
                if(!UseTCPPossibleValues.Contains(UseTCP.Value))
                {
                    UseTCP = UseTCPPossibleValues.FirstOrDefault();
                }
            }

            IsPortForAudioRequired = isPortForAudioRequired;
        }

        /// <summary>
        /// Chooses the secondary URL in three steps: the user's Url2 if it is not empty, otherwise
        /// the first URL of PossibleUrls2, otherwise the literal fallback path.
        /// </summary>
        private string GetUrl2Candidate()
        {
            if (!string.IsNullOrEmpty(Url2))
            {
                return Url2;
            }

            var desc = PossibleUrls2.FirstOrDefault()?.Url;
            if (!string.IsNullOrEmpty(desc))
            {
                return desc;
            }

            return "rtsp_path_2";
        }

        private void WatcherOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckForExternalChanges();
        }

        /// <summary>
        /// Rebuilds a snapshot from the channel each time the watcher fires, which may query the
        /// camera over ONVIF. It is compared against the baseline, not against the working copy, so
        /// local edits alone never set HasExternalChanges.
        /// </summary>
        private void CheckForExternalChanges()
        {
            var currentSettings =
                Settings.IpCameraModelSettingsOnServer.Create(
                    Channel,
                    _modelsDescriptions,
                    GetCamCredential,
                    GetOnCameraSettings);

            HasExternalChanges = _settingsOriginal.Equals(currentSettings) == false;
        }

        /// <summary>
        /// Relies on the snapshot's Equals, so the flag drops back to false when edits return every
        /// value to the baseline.
        /// </summary>
        private void CheckForUnsavedChanges()
        {
            HasUnsavedChanges = _settingsOriginal.Equals(_settingsActual) == false;
        }

        /// <summary>
        /// Fetches PTZ settings from the camera. It builds an ONVIF endpoint from the connection
        /// point's IP and ONVIF port, using UriBuilder's default http scheme, with the connection's
        /// login and password as the credential.
        /// </summary>
        private async Task<TelreRex.Settings.Onvif.OnvifPtzConfigOnCamera> GetOnCameraSettings(
            TelreRexChannel channel,
            CancellationToken cancellationToken)
        {
            try
            {
                var connection = _getOnvifConnectionPointSettings.Invoke(channel);

                var uriBuilder = new UriBuilder()
                {
                    Host = connection.IP,
                    Port = connection.PortOnvif,
                };

                var optionalCredential = new NetworkCredential(connection.Login, connection.Password);

                // The configurator is disposed only after the awaited PTZ request completes,
                // because the await sits inside the using block.
                using (var onvifConfig =
                    new OnvifCameraConfigurator(channel, uriBuilder.Uri, optionalCredential, _reporter.Trace))
                {
                    return await onvifConfig.GetPtzSettingsAsync(cancellationToken);
                }
            }
            catch(Exception exc)
            {
                _reporter.OnGetOnvifPtzSettingsError(exc);
                throw;
            }
        }

        #endregion Private methods
    }
}
