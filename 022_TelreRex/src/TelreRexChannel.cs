/*
 * Models one server-side video channel as a change-notifying object whose settings carry
 * ServerSetting keys and mostly have private setters. Derived values (Name, IsPtz, IsAdam,
 * HasSubstream and the Can* permission flags) are computed on read. Their change notifications are
 * re-raised by hand whenever an input changes, whether that is a setting, a PtzProperties or
 * TelreRexAccess sub-object, or a security update. Actions such as enabling video or audio,
 * switching the ONVIF auto mode or subscribing to detector notifications are sent as requests
 * through the owning TelreRexServer and do not change local state. Stream statistics are rebuilt
 * from server reports and merged with codec types that may arrive separately.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

using JetBrains.Annotations;

using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.IPCamsDesc;
using TelreRex.Messaging;
using TelreRex.ptz;
using TelreRex.Settings;
using TelreRex.Utils;

namespace TelreRex;

/// <summary>
/// Makes the debugger show each channel as its ID followed by its display name.
/// </summary>
[DebuggerDisplay(@"{ChannelID} - {Name}")]
public class TelreRexChannel : NotifyObject
{
    /// <summary>
    /// Backing fields for the properties below. Apart from the detector mode and the two codec
    /// fields, each one is written only through SetProperty in its property setter.
    /// </summary>
    string _name;
    string _title1251;
    string _titleUtf;
    string _location1251;
    string _latitude;
    string _longitude;
    string _titleShort;
    string _homeAddress;
    string _districtName;
    string _cameraTypeName;
    string _onvifContZoomVelSpace;
    string _onvifContPanTiltVelSpace;
    string _onvifImagingXAddr;
    string _onvifPtzXAddr;
    string _onvifPTZPanVelocity;
    string _onvifPTZZoomVelocity;
    string _onvifVideoSourceToken;
    string _onvifProfileToken;
    string _url2;
    string _url3;
    string _url;
    string _ipAddress;
    string _axisPassword;
    string _axisUserName;
    string _password;
    string _userName;
    bool _useTcpMainStream;
    bool _useTcpSubStream;
    bool _useProxy;
    int _timeout;
    int _source;
    int _portOnvif;
    int _port2;
    int _portHttp;
    int _port;
    int _vaRecTimeshift;
    int _mediaType;
    bool _isEnabled;
    int _amplification;
    int _contrast;
    int _brightness;
    bool _saturation;
    bool _deinterlace;
    int _audioCodec;
    int _privMaskH;
    int _privMaskW;
    int _privMaskY;
    int _privMaskX;
    int _device;
    int _archCellNo;
    int _cellNo;
    int _camModel;
    int _imageTransformation;
    TelreRexStreamStatistics _mainStreamStatistics;
    TelreRexStreamStatistics _subStreamStatistics;
    string _userComment;
    string _audioSender;
    string _onvifEventsUrl;
    bool _isAnalyticsEnabled;
    string _userIcon;
    bool _isAdam;

    bool _isIpPtz;
    bool _isAnalogPtz;

    /// <summary>
    /// Written directly by the DetectorNotifications setter, not through SetProperty, so changing
    /// it raises no property-change notification.
    /// </summary>
    DetectorSubscriptionMode? _detectorSubscriptionMode;

    /// <summary>
    /// Changed only through the internal IsSignalLost setter.
    /// </summary>
    bool _isSignalLost;
    /// <summary>
    /// The last codec type reported for each stream by UpdateCodecStatistic. Each is null until the
    /// first report arrives, and UpdateStatistics uses it when the server version cannot supply
    /// codec types itself.
    /// </summary>
    ImageCodecType? SubStreamCodecType;
    ImageCodecType? MainStreamCodecType;
    string _extraID; // Название свойства изменено во избежания конфликта имен

    /// <summary>
    /// ID of this channel on server
    /// </summary>
    [PublicAPI]
    public int ChannelID { get; }

    /// <summary>
    /// Channel name, transliterated. Use only as additional name
    /// </summary>
    [PublicAPI]
    public string Name => Title1251 ?? NameOldEncoding;

    /// <summary>
    /// Channel name, may contain english characters only, for internal use
    /// </summary>
    [ServerSetting("caption.text")]
    [PublicAPI]
    string NameOldEncoding
    {
        get => _name;
        // Raises the notification for Name rather than NameOldEncoding, because only the derived
        // Name is public. Title1251 takes precedence, so if Title1251 is null, Name returns this
        // value.
        set => SetProperty(ref _name, value, nameof(Name));
    }

    /// <summary>
    /// Preferred over NameOldEncoding by Name. Its setter also notifies Name, so bindings to Name
    /// update whichever of the two changes.
    /// </summary>
    [ServerSetting("title1251", IsEncoding1251 = true)]
    string Title1251
    {
        get => _title1251;
        set => SetProperty(ref _title1251, value, nameof(Name));
    }

    /// <summary>
    /// Подробное имя камеры (h2)
    /// </summary>
    [ServerSetting("titleUtf", IsEncodingUtf8 = true)]
    public string TitleUtf
    {
        get => _titleUtf;
        set => SetProperty(ref _titleUtf, value);
    }

    /// <summary>
    /// Unused
    /// </summary>
    [ServerSetting("location1251", IsEncoding1251 = true)]
    [PublicAPI]
    public string Location1251
    {
        get => _location1251;
        private set => SetProperty(ref _location1251, value);
    }

    /// <summary>
    /// The server key differs from the property name. This property and the geographic, title,
    /// address, district and camera-type properties after it are all marked IsIntegration.
    /// </summary>
    [ServerSetting("ivibrmoid", IsEncodingUtf8 = true, IsIntegration = true)]
    [PublicAPI]
    public string ExtraID
    {
        get => _extraID;
        set => SetProperty(ref _extraID, value);
    }
    
    /// <summary>
    /// Latitude and longitude are kept as raw strings. Nothing in this class parses or validates
    /// them.
    /// </summary>
    [ServerSetting("geolat", IsIntegration = true)]
    [PublicAPI]
    public string Latitude
    {
        get => _latitude;
        set => SetProperty(ref _latitude, value);
    }
    
    [ServerSetting("geolon", IsIntegration = true)]
    [PublicAPI]
    public string Longitude
    {
        get => _longitude;
        set => SetProperty(ref _longitude, value);
    }

    [ServerSetting("titleshort", IsEncodingUtf8 = true, IsIntegration = true)]
    [PublicAPI]
    public string TitleShort
    {
        get => _titleShort;
        set => SetProperty(ref _titleShort, value);
    }

    [ServerSetting("homeaddress", IsEncodingUtf8 = true, IsIntegration = true)]
    [PublicAPI]
    public string HomeAddress
    {
        get => _homeAddress;
        set => SetProperty(ref _homeAddress, value);
    }

    [ServerSetting("districtName", IsEncodingUtf8 = true, IsIntegration = true)]
    [PublicAPI]
    public string DistrictName
    {
        get => _districtName;
        set => SetProperty(ref _districtName, value);
    }

    [ServerSetting("cameraTypeName", IsEncodingUtf8 = true, IsIntegration = true)]
    [PublicAPI]
    public string CameraTypeName
    {
        get => _cameraTypeName;
        set => SetProperty(ref _cameraTypeName, value);
    }

    /// <summary>
    /// Evaluated against the server version on every read. No change notification is raised for it.
    /// </summary>
    [PublicAPI]
    public bool CanHaveSubstream => TelreRexServerFeatures.URL2(Server.Version);

    [PublicAPI]
    public bool CanLowLatencyMode => TelreRexServerFeatures.ManyDeltaModeWithURL2(Server.Version);

    /// <summary>
    /// True only when the server version supports a second URL and Url2 is non-empty. For example,
    /// a supporting server with an empty Url2 gives false. OnPropertyChanged re-raises this when
    /// Url2 changes.
    /// </summary>
    [PublicAPI]
    public bool HasSubstream => CanHaveSubstream && !String.IsNullOrEmpty(Url2);

    /// <summary>
    /// The four Can* flags ask the server's SecurityChecker on every read and are never stored.
    /// Their notifications come from the CurrentUserAccess* methods, UpdateSecurity,
    /// Access_PropertyChanged and PtzOnPropertyChanged.
    /// </summary>
    [PublicAPI]
    public bool CanRealtimeVideo => Server.SecurityChecker.CanConnectChannel(this);

    [PublicAPI]
    public bool CanControlCamera => Server.SecurityChecker.CanControlCamera(this);

    [PublicAPI]
    public bool CanReadArchive => Server.SecurityChecker.CanPlayChannelArchive(this);

    [PublicAPI]
    public bool CanSetup => Server.SecurityChecker.CanSetupChannel(this);

    /// <summary>
    /// Created in the constructor with a reference back to this channel.
    /// </summary>
    public Gpio Gpio { get; }

    [ServerSetting("imagetransformation")]
    public int ImageTransformation
    {
        get => _imageTransformation;
        private set => SetProperty(ref _imageTransformation, value);
    }

    [ServerSetting("cammodel")]
    public int CamModel
    {
        get => _camModel;
        private set => SetProperty(ref _camModel, value);
    }

    [ServerSetting("cellno")]
    public int CellNo
    {
        get => _cellNo;
        private set => SetProperty(ref _cellNo, value);
    }

    [ServerSetting("archcellno")]
    public int ArchCellNo
    {
        get => _archCellNo;
        private set => SetProperty(ref _archCellNo, value);
    }

    [ServerSetting("device")]
    public int Device
    {
        get => _device;
        private set => SetProperty(ref _device, value);
    }

    /// <summary>
    /// The four privmask values are separate settings, each stored and notified independently.
    /// </summary>
    [ServerSetting("privmaskX")]
    public int PrivMaskX
    {
        get => _privMaskX;
        private set => SetProperty(ref _privMaskX, value);
    }

    [ServerSetting("privmaskY")]
    public int PrivMaskY
    {
        get => _privMaskY;
        private set => SetProperty(ref _privMaskY, value);
    }

    [ServerSetting("privmaskW")]
    public int PrivMaskW
    {
        get => _privMaskW;
        private set => SetProperty(ref _privMaskW, value);
    }

    [ServerSetting("privmaskH")]
    public int PrivMaskH
    {
        get => _privMaskH;
        private set => SetProperty(ref _privMaskH, value);
    }

    [ServerSetting("AudioCodec")]
    public int AudioCodec
    {
        get => _audioCodec;
        private set => SetProperty(ref _audioCodec, value);
    }

    /// <summary>
    /// Is deinterlacing enable
    /// </summary>
    [ServerSetting("deinterlace")]
    public bool Deinterlace
    {
        get => _deinterlace;
        private set => SetProperty(ref _deinterlace, value);
    }

    /// <summary>
    /// Is color adjustment (saturation) enable
    /// </summary>
    [ServerSetting("saturation")]
    public bool Saturation
    {
        get => _saturation;
        private set => SetProperty(ref _saturation, value);
    }

    [ServerSetting("brightness")]
    public int Brightness
    {
        get => _brightness;
        private set => SetProperty(ref _brightness, value);
    }

    [ServerSetting("contrast")]
    public int Contrast
    {
        get => _contrast;
        private set => SetProperty(ref _contrast, value);
    }

    [ServerSetting("agc")]
    public int Amplification
    {
        get => _amplification;
        private set => SetProperty(ref _amplification, value);
    }

    /// <summary>
    /// Is video stream enable, no video stream if false
    /// </summary>
    [ServerSetting("enabled")]
    public bool IsEnabled
    {
        get => _isEnabled;
        private set => SetProperty(ref _isEnabled, value);
    }

    /// <summary>
    /// 0-- LRAA; 1-- VLAA; 2-- LRAV; 3-- VLAV; 4-- AAAA; 5-- AAAV; 6-- VVVA; 7--VVVV
    /// </summary>
    [ServerSetting("mediatype")]
    public int MediaType
    {
        get => _mediaType;
        private set => SetProperty(ref _mediaType, value);
    }
    
    /// <summary>
    /// Количество секунд от VMD ВА, включаемое в архив
    /// </summary>
    [ServerSetting("va_rec_timeshift")]
    public int VaRecTimeshift
    {
        get => _vaRecTimeshift;
        private set => SetProperty(ref _vaRecTimeshift, value);
    }

    /// <summary>
    /// The main port. Port2, PortHttp and PortOnvif below are stored as the server sends them; the
    /// defaults in their summaries are not applied here.
    /// </summary>
    [ServerSetting("port")]
    public int Port
    {
        get => _port;
        private set => SetProperty(ref _port, value);
    }

    /// <summary>
    /// 0 if not used
    /// </summary>
    [ServerSetting("port2")]
    public int Port2
    {
        get => _port2;
        private set => SetProperty(ref _port2, value);
    }

    /// <summary>
    /// 80 if not set
    /// </summary>
    [ServerSetting("portHttp")]
    public int PortHttp
    {
        get => _portHttp;
        private set => SetProperty(ref _portHttp, value);
    }

    /// <summary>
    /// 80 if not set
    /// </summary>
    [ServerSetting("portOnvif")]
    public int PortOnvif
    {
        get => _portOnvif;
        private set => SetProperty(ref _portOnvif, value);
    }

    [ServerSetting("source")]
    public int Source
    {
        get => _source;
        private set => SetProperty(ref _source, value);
    }

    /// <summary>
    /// Таймаут связи с камерой
    /// </summary>
    [ServerSetting("timeout")]
    public int Timeout
    {
        get => _timeout;
        private set => SetProperty(ref _timeout, value);
    }

    [ServerSetting("use_proxy")]
    public bool UseProxy
    {
        get => _useProxy;
        private set => SetProperty(ref _useProxy, value);
    }

    [ServerSetting("usetcp")]
    public bool UseTcpMainStream
    {
        get => _useTcpMainStream;
        private set => SetProperty(ref _useTcpMainStream, value);
    }

    [ServerSetting("usetcp2")]
    public bool UseTcpSubStream
    {
        get => _useTcpSubStream;
        private set => SetProperty(ref _useTcpSubStream, value);
    }

    [ServerSetting("username")]
    public string UserName
    {
        get => _userName;
        private set => SetProperty(ref _userName, value);
    }

    /// <summary>
    /// Camera password
    /// </summary>
    [ServerSetting("cam_password")]
    public string Password
    {
        get => _password;
        private set => SetProperty(ref _password, value);
    }

    /// <summary>
    /// Use this internal only to set the password when protected setting 'cam_password' is not available
    /// </summary>
    internal void SetPasswordInternal(string value)
    {
        // Goes through the private setter, so subscribers get the same Password change
        // notification as for a server-sourced value.
        Password = value;
    }

    [ServerSetting("axis_ptz_username")]
    public string AxisUserName
    {
        get => _axisUserName;
        private set => SetProperty(ref _axisUserName, value);
    }

    [ServerSetting("axis_ptz_cam_psw")]
    public string AxisPassword
    {
        get => _axisPassword;
        private set => SetProperty(ref _axisPassword, value);
    }

    /// <summary>
    /// Camera IP-address in string form
    /// </summary>
    [ServerSetting("ip")]
    public string IPAddress
    {
        get => _ipAddress;
        private set => SetProperty(ref _ipAddress, value);
    }

    /// <summary>
    /// URL for main stream
    /// </summary>
    [ServerSetting("url")]
    public string Url
    {
        get => _url;
        private set => SetProperty(ref _url, value);
    }

    /// <summary>
    /// URL for substream
    /// </summary>
    [ServerSetting("url2")]
    public string Url2
    {
        get => _url2;
        private set => SetProperty(ref _url2, value);
    }

    /// <summary>
    /// Unused
    /// </summary>
    [ServerSetting("url3")]
    public string Url3
    {
        get => _url3;
        private set => SetProperty(ref _url3, value);
    }

    [ServerSetting("onvifProfileToken")]
    public string OnvifProfileToken
    {
        get => _onvifProfileToken;
        private set => SetProperty(ref _onvifProfileToken, value);
    }

    [ServerSetting("onvifVideoSourceToken")]
    public string OnvifVideoSourceToken
    {
        get => _onvifVideoSourceToken;
        private set => SetProperty(ref _onvifVideoSourceToken, value);
    }

    [ServerSetting("OnvifPTZZoomVelocity")]
    public string OnvifPTZZoomVelocity
    {
        get => _onvifPTZZoomVelocity;
        private set => SetProperty(ref _onvifPTZZoomVelocity, value);
    }

    [ServerSetting("OnvifPTZPanVelocity")]
    public string OnvifPTZPanVelocity
    {
        get => _onvifPTZPanVelocity;
        private set => SetProperty(ref _onvifPTZPanVelocity, value);
    }

    /// <summary>
    /// Onvif control point, may be empty
    /// </summary>
    [ServerSetting("onvifPtzxAddr")]
    public string OnvifPtzXAddr
    {
        get => _onvifPtzXAddr;
        private set => SetProperty(ref _onvifPtzXAddr, value);
    }

    /// <summary>
    /// Onvif control point, may be empty
    /// </summary>
    [ServerSetting("onvifImagingxAddr")]
    public string OnvifImagingXAddr
    {
        get => _onvifImagingXAddr;
        private set => SetProperty(ref _onvifImagingXAddr, value);
    }

    [ServerSetting("onvifContPanTiltVelSpace")]
    public string OnvifContPanTiltVelSpace
    {
        get => _onvifContPanTiltVelSpace;
        private set => SetProperty(ref _onvifContPanTiltVelSpace, value);
    }

    [ServerSetting("onvifContZoomVelSpace")]
    public string OnvifContZoomVelSpace
    {
        get => _onvifContZoomVelSpace;
        private set => SetProperty(ref _onvifContZoomVelSpace, value);
    }

    [ServerSetting("userdata.comment.text")]
    internal string UserComment
    {
        get => _userComment;
        private set => SetProperty(ref _userComment, value);
    }

    [ServerSetting("userdata.icon")]
    internal string UserIcon
    {
        get => _userIcon;
        private set => SetProperty(ref _userIcon, value);
    }

    [ServerSetting("onvif_events_url")]
    internal string OnvifEventsUrl
    {
        get => _onvifEventsUrl;
        private set => SetProperty(ref _onvifEventsUrl, value);
    }

    [ServerSetting("analyticEnabled")]
    internal bool IsAnalyticsEnabled
    {
        get => _isAnalyticsEnabled;
        private set => SetProperty(ref _isAnalyticsEnabled, value);
    }

    [ServerSetting("audioSender")]
    internal string AudioSender
    {
        get => _audioSender;
        private set => SetProperty(ref _audioSender, value);
    }

    /// <summary>
    /// Is camera of 'adam' type (is it has some additional input/outputs)
    /// </summary>
    [PublicAPI]
    public bool IsAdam
    {
        get => _isAdam;
        private set => SetProperty(ref _isAdam, value);
    }

    /// <summary>
    /// Is camera has ptz support
    /// </summary>
    [PublicAPI]
    public bool IsPtz => IsIpPtz || IsAnalogPtz;

    /// <summary>
    /// A depth camera (Femto or the 3D camera) whose stream carries depth frames (ConfigGUI's player).
    /// </summary>
    public bool Is3DChannel() => MediaType is (int)IPCamMediaType.CubeFemto or (int)IPCamMediaType.ItTechCamera3D;

    /// <summary>
    /// Private. The setter notifies IsPtz instead of its own name, because IsPtz is the public
    /// combination of the IP and analog flags. It is recomputed in the constructor and whenever
    /// Ptz.IPPtz changes.
    /// </summary>
    bool IsIpPtz
    {
        get => _isIpPtz;
        set => SetProperty(ref _isIpPtz, value, nameof(IsPtz));
    }

    /// <summary>
    /// Recomputed in the constructor and whenever Ptz.Address or Ptz.Protocol changes. Like
    /// IsIpPtz, it notifies IsPtz.
    /// </summary>
    bool IsAnalogPtz
    {
        get => _isAnalogPtz;
        set => SetProperty(ref _isAnalogPtz, value, nameof(IsPtz));
    }

    [PublicAPI]
    public DetectorSubscriptionMode? DetectorNotifications
    {
        get => _detectorSubscriptionMode;
        set
        {
            // Assigning the current value again sends nothing. For example, setting null while
            // already null sends no unsubscribe request.
            if (_detectorSubscriptionMode == value)
            {
                return;
            }
            // The field is updated before the request is sent, so the stored mode reflects what
            // was asked for, not whether the server accepted it.
            _detectorSubscriptionMode = value;
            // A non-null mode sends a subscribe command carrying that mode. Null sends an
            // unsubscribe for this channel ID.
            if (value != null)
            {
                Server.SendRequest(new SubscribeDetectorCommand(ChannelID) { Mode = value.Value }); 
            }
            else
            {
                Server.SendRequest(new UnsubscribeDetectorCommand(ChannelID));
            }
        }
    }

    [PublicAPI]
    public event EventHandler<IPCamErrorArgs> IPCamError;

    internal void PerformIPCamError(IPCamErrorArgs args)
    {
        // The null-conditional invoke makes raising the event a no-op when nobody is subscribed.
        IPCamError?.Invoke(this, args);
    }

    [PublicAPI]
    public bool IsSignalLost
    {
        get => _isSignalLost;
        internal set => SetProperty(ref _isSignalLost, value);
    }

    [PublicAPI]
    public event EventHandler DetectorSignal;

    internal void PerformDetectorSignal()
    {
        DetectorSignal?.Invoke(this, EventArgs.Empty);
    }

    [PublicAPI]
    public event EventHandler<VideoAnalyticsPacket> VideoAnalytics;

    /// <summary>
    /// Built in the constructor with a callback that raises VideoAnalytics for this channel.
    /// </summary>
    internal AnalyticsMessagesProcessor AnalyticsMessagesProcessor { get; }

    /// <summary>
    /// Raised only through PerformOnvifReply.
    /// </summary>
    internal event EventHandler<OnvifMessage> OnvifReply;

    internal void PerformOnvifReply(OnvifMessage msg)
    {
        OnvifReply?.Invoke(this, msg);
    }

    /// <summary>
    /// Server of channel
    /// </summary>
    [PublicAPI]
    public TelreRexServer Server { get; }

    /// <summary>
    /// Main stream (stream_id = 1) statistics of the channel.
    /// </summary>
    [PublicAPI]
    public TelreRexStreamStatistics MainStreamStatistics
    {
        // Replaced with a new object by UpdateStatistics and UpdateCodecStatistic; it is never
        // mutated in place.
        get => _mainStreamStatistics;
        private set => SetProperty(ref _mainStreamStatistics, value);
    }

    /// <summary>
    /// Sub stream (stream_id = 2) statistics of the channel.
    /// </summary>
    [PublicAPI]
    public TelreRexStreamStatistics SubStreamStatistics
    {
        get => _subStreamStatistics;
        private set => SetProperty(ref _subStreamStatistics, value);
    }

    /// <summary>
    /// Raised only through OnPresetsReceived with the list passed in.
    /// </summary>
    internal event EventHandler<System.Collections.Generic.IReadOnlyList<PositionPreset>> PresetsReceived;

    #region Subproperties
    /// <summary>
    /// The constructor subscribes to this object's PropertyChanged to re-raise the Can*
    /// notifications.
    /// </summary>
    [ServerSetting("access")] public TelreRexAccess Access { get; } = new TelreRexAccess();

    [ServerSetting("gpio")] internal GpioProperties GpioProps { get; } = new GpioProperties();

    /// <summary>
    /// Detector and PredDetector each hold a fixed four-element array of DetectorProperties created
    /// by ArrayHelper.CreateArray. The array reference is read-only, but its elements are not.
    /// </summary>
    [ServerSetting("detector")] public DetectorProperties[] Detector { get; } = ArrayHelper.CreateArray<DetectorProperties>(4);

    [ServerSetting("preddetector")] public DetectorProperties[] PredDetector { get; } = ArrayHelper.CreateArray<DetectorProperties>(4);


    /// <summary>
    /// Each ArrayProperties is constructed with one value of its element type: 0, 1, -1 or 6 for
    /// the int lists, and false for VaRec.
    /// </summary>
    [ServerSetting("alarmdelay")] public ArrayProperties<int> AlarmDelay { get; } = new ArrayProperties<int>(0);

    [ServerSetting("alarmmode")] public ArrayProperties<int> AlarmMode { get; } = new ArrayProperties<int>(1);

    [ServerSetting("mode")] public ArrayProperties<int> Mode { get; } = new ArrayProperties<int>(1);


    [ServerSetting("preddetskip")] public ArrayProperties<int> PredDetSkip { get; } = new ArrayProperties<int>(-1);

    [ServerSetting("detskip")] public ArrayProperties<int> DetSkip { get; } = new ArrayProperties<int>(-1);

    [ServerSetting("motionmode")] public ArrayProperties<int> MotionMode { get; } = new ArrayProperties<int>(1);

    [ServerSetting("motionskip")] public ArrayProperties<int> MotionSkip { get; } = new ArrayProperties<int>(-1);

    [ServerSetting("IFrameInterval")] public ArrayProperties<int> IFrameInterval { get; } = new ArrayProperties<int>(6);

    [ServerSetting("prevrectime")] public ArrayProperties<int> PrevRecTime { get; } = new ArrayProperties<int>(0);

    [ServerSetting("quality")] public ArrayProperties<int> Quality { get; } = new ArrayProperties<int>(0);

    [ServerSetting("va_rec")] public ArrayProperties<bool> VaRec { get; } = new ArrayProperties<bool>(false);


    /// <summary>
    /// The constructor subscribes to this object's PropertyChanged so the PTZ flags follow its
    /// settings.
    /// </summary>
    [ServerSetting("ptz")] public PtzProperties Ptz { get; } = new PtzProperties();
    #endregion

    internal TelreRexChannel(int channelID, [NotNull] TelreRexServer server)
    {
        // Only negative IDs are rejected, so a channel ID of 0 is accepted.
        if (channelID < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(channelID), "Channel ID must be a positive number!");
        }

        ChannelID = channelID;
        // Server must be assigned before the steps below, because they read Server.Version and
        // pass this channel to Gpio.
        Server = server ?? throw new ArgumentNullException(nameof(server));

        this.Gpio = new Gpio(this);
        // The lambda reads VideoAnalytics when it runs, not when it is created, so handlers added
        // after construction still receive packets.
        this.AnalyticsMessagesProcessor = new AnalyticsMessagesProcessor(args => this.VideoAnalytics?.Invoke(this, args));

        // The initial PTZ flags use whatever values Ptz holds at construction time together with
        // the server-version feature checks. PtzOnPropertyChanged repeats these exact formulas, so
        // any change must be made in both places.
        IsIpPtz = Ptz.IPPtz != (int) IpPtzType.None && Ptz.IPPtz != (int) IpPtzType.Dorderix && TelreRexServerFeatures.PTZForIPCameras(Server.Version);
        IsAnalogPtz = Ptz.Address != 0 && Ptz.Protocol != 0 && TelreRexServerFeatures.PTZ(Server.Version);
        // MediaType still holds its field default at this point. Later changes are handled in
        // OnPropertyChanged.
        IsAdam = AdamMediaTypesHelper.IsAdam((IPCamMediaType)MediaType);

        // Subscribed after the initial flags are computed. From here on, the handlers keep the
        // derived flags and permission notifications current.
        Access.PropertyChanged += Access_PropertyChanged;
        Ptz.PropertyChanged += PtzOnPropertyChanged;
    }

    [PublicAPI]
    public void Enable()
    {
        // Sends a set command for this channel's enabled key with value "1". For example, channel
        // 3 gives "video.input.[3].enabled". IsEnabled is not changed locally.
        Server.SendRequest(new SetCommand(string.Format("video.input.[{0}].enabled", ChannelID), "1"));
    }
    [PublicAPI]
    public void Disable()
    {
        // Same key as Enable, with value "0".
        Server.SendRequest(new SetCommand(string.Format("video.input.[{0}].enabled", ChannelID), "0"));
    }

    [PublicAPI]
    public void EnableAudio()
    {
        // Uses the audio input key, with "1" to enable and "0" to disable. No local property is
        // touched.
        Server.SendRequest(new SetCommand(string.Format("audio.input.[{0}].enabled", ChannelID), "1"));
    }

    [PublicAPI]
    public void DisableAudio()
    {
        Server.SendRequest(new SetCommand(string.Format("audio.input.[{0}].enabled", ChannelID), "0"));
    }

    [PublicAPI]
    public void SetAutoConnectToOnvifCameraState()
    {
        // Sends mediatype 82 only when the channel is not already OnvifAuto. The local MediaType
        // is not changed here.
        if (MediaType != (int)MediaTypeHelper.Value.OnvifAuto) // not auto Onvif
        {
            Server.SendRequest(new SetCommand(string.Format("video.input.[{0}].mediatype", ChannelID), 82.ToString()));
        }
    }

    [PublicAPI]
    public void ResetAutoConnectToOnvifCameraState()
    {
        // Sends mediatype 80 only when the channel currently is OnvifAuto, so it does nothing for
        // any other media type.
        if (MediaType == (int)MediaTypeHelper.Value.OnvifAuto)
        {
            Server.SendRequest(new SetCommand(string.Format("video.input.[{0}].mediatype", ChannelID), 80.ToString()));
        }
    }

    [PublicAPI]
    public ChannelCommonSettings GetCommonSettings()
    {
        // Creates a new settings object from this channel on every call. Integration settings
        // below are created the same way.
        return new ChannelCommonSettings(this);
    }

    [PublicAPI]
    public ChannelIntegrationSettings GetIntegrationSettings()
    {
        return new ChannelIntegrationSettings(this);
    }

    internal void CurrentUserAccessReadChanged()
    {
        // Each CurrentUserAccess* method re-raises only the permission flag tied to one access
        // kind.
        OnPropertyChanged(nameof(CanRealtimeVideo));
    }

    internal void CurrentUserAccessWriteChanged()
    {
        OnPropertyChanged(nameof(CanSetup));
    }

    internal void CurrentUserAccessPtzChanged()
    {
        OnPropertyChanged(nameof(CanControlCamera));
    }

    internal void CurrentUserAccessPlayerChanged()
    {
        OnPropertyChanged(nameof(CanReadArchive));
    }

    /// <summary>
    /// Re-raises all four permission flags at once, so bindings re-read every SecurityChecker
    /// result.
    /// </summary>
    internal void UpdateSecurity()
    {
        // required to subscribe to properties effectively
        OnPropertyChanged(nameof(CanRealtimeVideo));
        OnPropertyChanged(nameof(CanSetup));
        OnPropertyChanged(nameof(CanReadArchive));
        OnPropertyChanged(nameof(CanControlCamera));
    }

    /// <summary>
    /// Maps each access property to its permission flag: Play to CanReadArchive, PTZ to
    /// CanControlCamera, Read to CanRealtimeVideo and Write to CanSetup. Other property names are
    /// ignored.
    /// </summary>
    private void Access_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(TelreRexAccess.Play))
        {
            OnPropertyChanged(nameof(CanReadArchive));
        }
        else if (e.PropertyName == nameof(TelreRexAccess.PTZ))
        {
            OnPropertyChanged(nameof(CanControlCamera));
        }
        else if (e.PropertyName == nameof(TelreRexAccess.Read))
        {
            OnPropertyChanged(nameof(CanRealtimeVideo));
        }
        else if (e.PropertyName == nameof(TelreRexAccess.Write))
        {
            OnPropertyChanged(nameof(CanSetup));
        }
    }

    private void PtzOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            // IPPtz equal to None or Dorderix, or a server without IP-camera PTZ support, gives
            // false.
            case nameof(PtzProperties.IPPtz):
                    IsIpPtz = Ptz.IPPtz != (int) IpPtzType.None && Ptz.IPPtz != (int) IpPtzType.Dorderix && TelreRexServerFeatures.PTZForIPCameras(Server.Version);
                    break;
            // A change to either Address or Protocol recomputes the analog flag. It is true only
            // when both are non-zero and the server supports PTZ.
            case nameof(PtzProperties.Address):
            case nameof(PtzProperties.Protocol):
                    IsAnalogPtz = Ptz.Address != 0 && Ptz.Protocol != 0 && TelreRexServerFeatures.PTZ(Server.Version);
                    break;
            // The PTZ access level affects camera control rights, so CanControlCamera is
            // re-raised.
            case nameof(PtzProperties.Access):
                OnPropertyChanged(nameof(CanControlCamera));
                break;
        }
    }

    protected override void OnPropertyChanged(string propertyName)
    {
        // The base notification is raised first, and dependent notifications follow. Raising
        // HasSubstream re-enters this override, but no case matches that name, so the recursion
        // stops there.
        base.OnPropertyChanged(propertyName);
        switch (propertyName)
        {
            case nameof(Url2):
                OnPropertyChanged(nameof(HasSubstream));
                break;
            case nameof(MediaType):
                // Recomputes IsAdam from the new media type, so IsAdam never lags behind
                // MediaType.
                IsAdam = AdamMediaTypesHelper.IsAdam((IPCamMediaType)MediaType);
                break;
        }
    }

    internal void UpdateStatistics(CameraStatistics stats)
    {
        // Starts from the codec types stored by UpdateCodecStatistic. These are replaced by the
        // codecs in the report only when the server version supports reporting them.
        var mainType = MainStreamCodecType;
        var subType = SubStreamCodecType;
        if (TelreRexServerFeatures.StreamCodecTypeSupported(Server.Version))
        {
            mainType = stats.Main.Codec;
            subType = stats.Sub.Codec;
        }

        // Both statistics objects are replaced on every call, even when only one stream changed.
        MainStreamStatistics = new TelreRexStreamStatistics(stats.Main, mainType);
        SubStreamStatistics = new TelreRexStreamStatistics(stats.Sub, subType);
    }

    internal void UpdateCodecStatistic(bool isSubstream, ImageCodecType codecType)
    {
        if (isSubstream)
        {
            // The codec is always stored for later UpdateStatistics calls.
            SubStreamCodecType = codecType;
            // Existing statistics are rebuilt only when they have no codec yet. For example, stats
            // with a null CodecType followed by an H.264 report produce a new object carrying that
            // codec, while stats that already have a codec stay as they are.
            if (SubStreamStatistics != null &&
                !SubStreamStatistics.CodecType.HasValue)
            {
                SubStreamStatistics = new TelreRexStreamStatistics(SubStreamStatistics, codecType);
            }
        } else
        {
            // Mirrors the substream branch for the main stream.
            MainStreamCodecType = codecType;
            if (MainStreamStatistics != null &&
                !MainStreamStatistics.CodecType.HasValue)
            {
                MainStreamStatistics = new TelreRexStreamStatistics(MainStreamStatistics, codecType);
            }
        }
    }

    internal void OnPresetsReceived(System.Collections.Generic.IReadOnlyList<PositionPreset> presets)
    {
        PresetsReceived?.Invoke(this, presets);
    }

    /// <summary>
    /// Settings for one motion detector. Row and ZDiff are fixed 18-element arrays whose references
    /// cannot be replaced but whose elements can.
    /// </summary>
    public class DetectorProperties : NotifyObject
    {
        int _diff;
        int _grade;
        int _fastFps;
        int _slowFps;

        [ServerSetting("row")] public int[] Row { get; } = new int[18];

        [ServerSetting("zdiff")] public int[] ZDiff { get; } = new int[18];

        [ServerSetting("diff")]
        public int Diff
        {
            get => _diff;
            private set => SetProperty(ref _diff, value);
        }

        /// <summary>
        /// Минимальный размер зоны
        /// </summary>
        [ServerSetting("grade")]
        public int Grade
        {
            // Stored as received, with no range check.
            get => _grade;
            private set => SetProperty(ref _grade, value);
        }

        [ServerSetting("fastfps")]
        public int FastFps
        {
            get => _fastFps;
            private set => SetProperty(ref _fastFps, value);
        }

        [ServerSetting("slowfps")]
        public int SlowFps
        {
            get => _slowFps;
            private set => SetProperty(ref _slowFps, value);
        }
    }


    /// <summary>
    /// PTZ settings. The channel listens to this object's changes to keep IsIpPtz, IsAnalogPtz and
    /// CanControlCamera current.
    /// </summary>
    public class PtzProperties : NotifyObject
    {
        AccessLevel _access;
        int _ipPtz;
        int _protocol;
        int _address;
        string _tourToken;

        /// <summary>
        /// Current user rights regarding PTZ
        /// </summary>
        [ServerSetting("access")]
        public AccessLevel Access
        {
            get => _access;
            private set => SetProperty(ref _access, value);
        }

        [ServerSetting("ipptz")]
        public int IPPtz
        {
            get => _ipPtz;
            private set => SetProperty(ref _ipPtz, value);
        }

        [ServerSetting("protocol")]
        public int Protocol
        {
            get => _protocol;
            private set => SetProperty(ref _protocol, value);
        }

        [ServerSetting("address")]
        public int Address
        {
            get => _address;
            private set => SetProperty(ref _address, value);
        }

        [ServerSetting("onviftourtoken")]
        public string ActiveTourToken
        {
            // Read-only for callers. It is set only through the private setter, which raises the
            // change notification.
            get => _tourToken;
            private set => SetProperty(ref _tourToken, value);
        }
    }
}
