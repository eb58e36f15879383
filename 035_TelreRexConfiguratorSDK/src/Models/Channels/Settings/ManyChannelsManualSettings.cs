/*
 * Merges the manual settings of several video channels into one object that exposes the same
 * settings interface, so one editor can change them all at once. The constructor creates one child
 * settings object per channel, reads every child into the local fields, and then subscribes to
 * each child's PropertyChanged. Each public setter writes the new value into every child before
 * storing it here, and child notifications flow back to recompute only the matching aggregate. A
 * value shared by all children is shown as it is, and a differing one is shown as its type's
 * default, with an Are...TheSame flag for the URL, port and timeout values. Save, copy and Onvif
 * operations are forwarded to each child, and Dispose removes the subscriptions.
 */
using Catel.MVVM;
using TelreRex;
using TelreRex.IPCamsDesc;
using TelreRex.UICommon;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Configurator.SDK.Models.Channels.Settings
{
    public class ManyChannelsManualSettings : NotifyObject, IChannelManualSettings
    {
        /// <summary>
        /// Nesting depth of ignore monitors. While it is above zero, SettingsOnPropertyChanged
        /// returns without recomputing anything. It is changed only through the tokens from
        /// CreateIgnorePropertyChangedMonitor.
        /// </summary>
        private int _ignorePropertyChangedCounter;
        private CameraModelDescription? _baseModel;
        private bool _isMJpegSupported;
        private bool _canUseMJpeg;
        /// <summary>
        /// Nullable so that channels that disagree can be shown as null. The other bool? and int?
        /// aggregates follow the same rule through UpdateProperty.
        /// </summary>
        private bool? _useMJpeg;
        private string _url1;
        private string _url2;
        /// <summary>
        /// Set by UpdateProperty to whether every channel holds the same Url1, and false when there
        /// are no channels. The property setter bypasses SetProperty, so the flag passes through
        /// the base SetProperty only inside UpdateProperty.
        /// </summary>
        private bool _areUrl1TheSame;
        private bool _areUrl2TheSame;
        private IReadOnlyList<IPCamURLDescription> _possibleUrls1;
        private IReadOnlyList<IPCamURLDescription> _possibleUrls2;
        private bool _isSecondStreamSupported;
        private bool? _isSecondaryStreamEnabled;
        private bool[] _bidirectionalAudioPossibleValues;
        private bool _isBidirectionalAudioSupported;
        private bool? _isBidirectionalAudioEnabled;
        private int? _portRTSP;
        private bool _arePortRTSPTheSame;
        private int? _portOnvif;
        private bool _arePortOnvifTheSame;
        private int? _portForDetector;
        private bool _arePortForDetectorTheSame;
        private bool _isPortForAudioRequired;
        private int? _portForAudio;
        private bool _arePortForAudioTheSame;
        private bool[] _useTcpPossibleValues;
        private bool? _useTcp;
        private int? _timeout;
        private bool _areTimeoutTheSame;
        private bool _isAudioSupported;
        private bool? _isAudioEnabled;
        private bool _isPtzSupported;
        private bool? _isPtzEnabled;
        /// <summary>
        /// Smallest InPinsMaxCount among the channels, so any pin count within it is within every
        /// channel's maximum.
        /// </summary>
        private int _inPinsMaxCount;
        private int _outPinsMaxCount;
        private int? _numInPins;
        private int? _numOutPins;
        private bool? _isOnvif;
        private bool _hasUnsavedChanges;
        private bool _hasExternalChanges;
        private readonly ICameraModelDescriptionsService _modelsDescriptions;
        /// <summary>
        /// One child per channel, in channel order. Every setter, save and copy fans out over this
        /// array, and its first element supplies ServerVersion.
        /// </summary>
        private IChannelManualSettings[] _settings;
        /// <summary>
        /// One subscription token per child. Disposing a token detaches SettingsOnPropertyChanged
        /// from that child.
        /// </summary>
        private readonly IDisposable[] _notifications;


        public CameraModelDescription? BaseModel
        {
            get => _baseModel;
            // Read-only aggregates like this one call the two-argument base SetProperty, so
            // assigning them never writes into the children.
            private set => SetProperty(ref _baseModel, value);
        }

        public bool IsMJpegSupported
        {
            get => _isMJpegSupported;
            private set => SetProperty(ref _isMJpegSupported, value);
        }

        public bool CanUseMJpeg
        {
            get => _canUseMJpeg;
            private set => SetProperty(ref _canUseMJpeg, value);
        }

        public bool? UseMJpeg
        {
            get => _useMJpeg;
            // Public setters write into every child first and then store the value here. A null is
            // passed through too, so setting null assigns null on all channels.
            set => SetProperty(ref _useMJpeg, value, (s, newValue) => s.UseMJpeg = newValue);
        }

        public string Url1
        {
            get => _url1;
            set => SetProperty(ref _url1, value, (s, newValue) => s.Url1 = newValue);
        }

        public string Url2
        {
            get => _url2;
            set => SetProperty(ref _url2, value, (s, newValue) => s.Url2 = newValue);
        }

        public bool AreUrl1TheSame
        {
            get => _areUrl1TheSame;
            private set => _areUrl1TheSame = value;
        }

        public bool AreUrl2TheSame
        {
            get => _areUrl2TheSame;
            private set => _areUrl2TheSame = value;
        }

        public IReadOnlyList<IPCamURLDescription> PossibleUrls1
        {
            get => _possibleUrls1;
            private set => SetProperty(ref _possibleUrls1, value);
        }

        public IReadOnlyList<IPCamURLDescription> PossibleUrls2
        {
            get => _possibleUrls2;
            private set => SetProperty(ref _possibleUrls2, value);
        }

        public bool IsSecondStreamSupported
        {
            get => _isSecondStreamSupported;
            private set => SetProperty(ref _isSecondStreamSupported, value);
        }

        public bool? IsSecondaryStreamEnabled
        {
            get => _isSecondaryStreamEnabled;
            set => SetProperty(ref _isSecondaryStreamEnabled, value, (s, newValue) => s.IsSecondaryStreamEnabled = newValue);
        }

        public bool[] BidirectionalAudioPossibleValues
        {
            get => _bidirectionalAudioPossibleValues;
            private set
            {
                // An empty union is replaced by a single false, so the stored array always holds
                // at least one value. Example: if no channel offers any value, the result is {
                // false }.
                if (value.Length == 0)
                    value = new bool[] { false };

                SetProperty(ref _bidirectionalAudioPossibleValues, value);
            }
        }

        public bool IsBidirectionalAudioSupported
        {
            get => _isBidirectionalAudioSupported;
            private set => SetProperty(ref _isBidirectionalAudioSupported, value);
        }

        public bool? IsBidirectionalAudioEnabled
        {
            get => _isBidirectionalAudioEnabled;
            set => SetProperty(ref _isBidirectionalAudioEnabled, value, (s, newValue) => s.IsBidirectionalAudioEnabled = newValue);
        }

        public int? PortRTSP
        {
            get => _portRTSP;
            set => SetProperty(ref _portRTSP, value, (s, newValue) => s.PortRTSP = newValue);
        }

        public bool ArePortRTSPTheSame
        {
            get => _arePortRTSPTheSame;
            private set => _arePortRTSPTheSame = value;
        }

        public int? PortOnvif
        {
            get => _portOnvif;
            set => SetProperty(ref _portOnvif, value, (s, newValue) => s.PortOnvif = newValue);
        }

        public bool ArePortOnvifTheSame
        {
            get => _arePortOnvifTheSame;
            private set => _arePortOnvifTheSame = value;
        }

        public int? PortForDetector
        {
            get => _portForDetector; 
            set => SetProperty(ref _portForDetector, value, (s, newValue) => s.PortForDetector = newValue);

        }

        public bool ArePortForDetectorTheSame
        {
            get => _arePortForDetectorTheSame;
            private set => _arePortForDetectorTheSame = value;
        }

        public bool IsPortForAudioRequired
        {
            get => _isPortForAudioRequired;
            private set => SetProperty(ref _isPortForAudioRequired, value);
        }

        public int? PortForAudio
        {
            get => _portForAudio;
            set => SetProperty(ref _portForAudio, value, (s, newValue) => s.PortForAudio = newValue);
        }

        public bool ArePortForAudioTheSame
        {
            get => _arePortForAudioTheSame;
            private set => _arePortForAudioTheSame = value;
        }

        public bool[] UseTCPPossibleValues
        {
            get => _useTcpPossibleValues;
            // Unlike BidirectionalAudioPossibleValues, an empty union is stored as it is.
            private set => SetProperty(ref _useTcpPossibleValues, value);
        }

        public bool? UseTCP
        {
            get => _useTcp;
            set => SetProperty(ref _useTcp, value, (s, newValue) => s.UseTCP = newValue);
        }

        public int? Timeout
        {
            get => _timeout;
            set => SetProperty(ref _timeout, value, (s, newValue) => s.Timeout = newValue);
        }

        public bool AreTimeoutTheSame
        {
            get => _areTimeoutTheSame;
            private set => _areTimeoutTheSame = value;
        }

        public bool IsAudioSupported
        {
            get => _isAudioSupported;
            private set => SetProperty(ref _isAudioSupported, value);
        }

        public bool? IsAudioEnabled
        {
            get => _isAudioEnabled;
            set => SetProperty(ref _isAudioEnabled, value, (s, newValue) => s.IsAudioEnabled = newValue);
        }

        public bool IsPTZSupported
        {
            get => _isPtzSupported;
            private set => SetProperty(ref _isPtzSupported, value);
        }

        public bool? IsPTZEnabled
        {
            get => _isPtzEnabled;
            set => SetProperty(ref _isPtzEnabled, value, (s, newValue) => s.IsPTZEnabled = newValue);
        }

        public int InPinsMaxCount
        {
            get => _inPinsMaxCount; 
            private set => SetProperty(ref _inPinsMaxCount, value);
        }

        public int OutPinsMaxCount
        {
            get => _outPinsMaxCount;
            private set => SetProperty(ref _outPinsMaxCount, value);
        }

        public int? NumInPins
        {
            get => _numInPins; 
            set => SetProperty(ref _numInPins, value, (s, newValue) => s.NumInPins = newValue);
        }

        public int? NumOutPins
        {
            get => _numOutPins; 
            set => SetProperty(ref _numOutPins, value, (s, newValue) => s.NumOutPins = newValue);
        }

        public bool? IsOnvif
        {
            get => _isOnvif;
            private set => SetProperty(ref _isOnvif, value);
        }

        /// <summary>
        /// Used by every public setter. It returns at once if the value is unchanged; otherwise it
        /// applies set to each child and then stores the value through the base SetProperty under
        /// the caller's property name. Child notifications raised inside the loop are not
        /// suppressed, so SettingsOnPropertyChanged may recompute this same field from partly
        /// updated children before the final call makes it equal to value.
        /// </summary>
        private void SetProperty<T>(ref T variable, T value, Action<IChannelManualSettings, T> set, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Equals(object, object) accepts null on either side, so going from null to null
            // counts as no change and touches no child.
            if (Equals(variable, value))
                return;

            foreach (var s in _settings)
                set(s, value);

            base.SetProperty(ref variable, value, propertyName);
        }

        public bool HasUnsavedChanges
        {
            get => _hasUnsavedChanges;
            // Computed from the children in UpdateHasUnsavedChanges and cleared by SaveAsync.
            // Nothing writes this flag into the children.
            private set => SetProperty(ref _hasUnsavedChanges, value);
        }

        public bool HasExternalChanges
        {
            get => _hasExternalChanges;
            private set => SetProperty(ref _hasExternalChanges, value);
        }

        /// <summary>
        /// Taken from the first channel at construction. With no channels it is version 0.0.
        /// </summary>
        public DominationVersion ServerVersion { get; }


        /// <summary>
        /// Only channels and modelsDescriptions are checked for null. An empty channel list is
        /// allowed and yields default aggregates, false flags and empty URL lists. Subscription
        /// comes after InitPropertiesFrom, so the initial read runs with no child handler attached.
        /// HasUnsavedChanges and HasExternalChanges start false whatever the children hold, until a
        /// child raises a change for them.
        /// </summary>
        public ManyChannelsManualSettings(IReadOnlyList<VideoChannel> channels, ICameraModelDescriptionsService modelsDescriptions, Func<TelreRexChannel, OnvifConnectionPointInfo?> getOnvifConnectionPointSettings, IChannelManualSettingsReporter reporter)
        {
            if (channels is null)
                throw new ArgumentNullException(nameof(channels));

            _modelsDescriptions = modelsDescriptions ?? throw new ArgumentNullException(nameof(modelsDescriptions));

            // Each channel builds its own child settings object, and the delegates and reporter
            // are handed on to every channel.
            _settings = channels.Select(channel => channel.CreateManualSettings(_modelsDescriptions, getOnvifConnectionPointSettings, reporter)).ToArray();

            ServerVersion = _settings.FirstOrDefault()?.ServerVersion ?? new DominationVersion(new Version(0, 0));

            InitPropertiesFrom(_settings);

            // Catel's DisposableToken runs the first action when it is constructed and the second
            // on Dispose, so each token attaches the handler now and detaches it later.
            _notifications = _settings
                .Select(s => new Catel.DisposableToken<IChannelManualSettings>(s, t => t.Instance.PropertyChanged += SettingsOnPropertyChanged, t => t.Instance.PropertyChanged -= SettingsOnPropertyChanged))
                .ToArray();
        }

        /// <summary>
        /// Only detaches the handlers; the children themselves are not disposed here.
        /// </summary>
        public void Dispose()
        {
            foreach (var n in _notifications)
                n.Dispose();
        }

        /// <summary>
        /// Saves all children concurrently with their notifications ignored, then rereads every
        /// aggregate and clears both change flags. If any child save throws, Task.WhenAll rethrows
        /// once all saves have finished. The using block still releases the monitor, but the reread
        /// and the flag reset are skipped.
        /// </summary>
        public async Task SaveAsync(Action<string>? trace, CancellationToken cancellationToken, bool suppressReconnection = false)
        {
            using (CreateIgnorePropertyChangedMonitor())
                await Task.WhenAll(_settings.Select(s => s.SaveAsync(trace, cancellationToken, suppressReconnection))).ConfigureAwait(false);

            // Notifications raised during the save were dropped, so the aggregates are rebuilt
            // from the children here.
            InitPropertiesFrom(_settings);
            // Both flags are assigned directly rather than recomputed from the children.
            HasUnsavedChanges = HasExternalChanges = false;
        }

        /// <summary>
        /// Forwards to each child in turn. No monitor is held, so the aggregates follow through
        /// child notifications. setCredentials is handed to every child and may therefore be called
        /// once per channel.
        /// </summary>
        public void CopyFrom(CameraModelDescription cameraModel, Action<Credential?> setCredentials)
        {
            foreach (var s in _settings)
                s.CopyFrom(cameraModel, setCredentials);
        }

        /// <summary>
        /// Forwarded to every child like CopyFrom, and the aggregates update through child
        /// notifications.
        /// </summary>
        public void SetModelToUnknowOnvif()
        {
            foreach (var s in _settings)
                s.SetModelToUnknowOnvif();
        }

        /// <summary>
        /// Applies the same Onvif settings object to every channel.
        /// </summary>
        public void GrabPropertiesFrom(IChannelOnvifSettings onvifSettings)
        {
            foreach (var s in _settings)
                s.GrabPropertiesFrom(onvifSettings);
        }

        /// <summary>
        /// Returns a token that raises the ignore counter now and lowers it on Dispose. Because
        /// this is a counter rather than a flag, monitors can overlap, and notifications resume
        /// only after every token is disposed.
        /// </summary>
        private IDisposable CreateIgnorePropertyChangedMonitor()
        {
            return new Catel.DisposableToken<object>(this, token => Interlocked.Increment(ref _ignorePropertyChangedCounter), token => Interlocked.Decrement(ref _ignorePropertyChangedCounter));
        }

        /// <summary>
        /// Recomputes every aggregate from settings while child notifications are ignored.
        /// Possible-value arrays are unions, URL lists are intersections, pin maxima are minima,
        /// and every other value uses UpdateProperty's all-equal rule. HasUnsavedChanges,
        /// HasExternalChanges and ServerVersion are not touched here.
        /// </summary>
        private void InitPropertiesFrom(IChannelManualSettings[] settings)
        {
            using (CreateIgnorePropertyChangedMonitor())
            {
                UpdateProperty(ref _baseModel, s => s.BaseModel, nameof(BaseModel), settings);
                UpdateProperty(ref _isMJpegSupported, s => s.IsMJpegSupported, nameof(IsMJpegSupported), settings);
                UpdateProperty(ref _canUseMJpeg, s => s.CanUseMJpeg, nameof(CanUseMJpeg), settings);
                UpdateProperty(ref _useMJpeg, s => s.UseMJpeg, nameof(UseMJpeg), settings);
                UpdateProperty(ref _url1, s => s.Url1, nameof(Url1), ref _areUrl1TheSame, nameof(AreUrl1TheSame), settings);
                UpdateProperty(ref _url2, s => s.Url2, nameof(Url2), ref _areUrl2TheSame, nameof(AreUrl2TheSame), settings);
                UpdateProperty(ref _isSecondStreamSupported, s => s.IsSecondStreamSupported, nameof(IsSecondStreamSupported), settings);
                UpdateProperty(ref _isSecondaryStreamEnabled, s => s.IsSecondaryStreamEnabled, nameof(IsSecondaryStreamEnabled), settings);
                // Example: channels allowing { true, false } and { false } give { true, false }.
                // Distinct keeps the order in which values are first seen.
                BidirectionalAudioPossibleValues = settings.SelectMany(s => s.BidirectionalAudioPossibleValues).Distinct().ToArray();
                UpdateProperty(ref _isBidirectionalAudioSupported, s => s.IsBidirectionalAudioSupported, nameof(IsBidirectionalAudioSupported), settings);
                UpdateProperty(ref _isBidirectionalAudioEnabled, s => s.IsBidirectionalAudioEnabled, nameof(IsBidirectionalAudioEnabled), settings);
                PossibleUrls1 = DetectPossibleUrls(s => s.PossibleUrls1, settings);
                PossibleUrls2 = DetectPossibleUrls(s => s.PossibleUrls2, settings);
                UpdateProperty(ref _portRTSP, s => s.PortRTSP, nameof(PortRTSP), ref _arePortRTSPTheSame, nameof(ArePortRTSPTheSame), settings);
                UpdateProperty(ref _isPortForAudioRequired, s => s.IsPortForAudioRequired, nameof(IsPortForAudioRequired), settings);
                UpdateProperty(ref _portForAudio, s => s.PortForAudio, nameof(PortForAudio), ref _arePortForAudioTheSame, nameof(ArePortForAudioTheSame), settings);
                UpdateProperty(ref _portForDetector, s => s.PortForDetector, nameof(PortForDetector), ref _arePortForDetectorTheSame, nameof(ArePortForDetectorTheSame), settings);
                UpdateProperty(ref _portOnvif, s => s.PortOnvif, nameof(PortOnvif), ref _arePortOnvifTheSame, nameof(ArePortOnvifTheSame), settings);
                UseTCPPossibleValues = settings.SelectMany(s => s.UseTCPPossibleValues).Distinct().ToArray();
                UpdateProperty(ref _useTcp, s => s.UseTCP, nameof(UseTCP), settings);
                UpdateProperty(ref _timeout, s => s.Timeout, nameof(Timeout), ref _areTimeoutTheSame, nameof(AreTimeoutTheSame), settings);
                UpdateProperty(ref _isAudioSupported, s => s.IsAudioSupported, nameof(IsAudioSupported), settings);
                UpdateProperty(ref _isAudioEnabled, s => s.IsAudioEnabled, nameof(IsAudioEnabled), settings);
                UpdateProperty(ref _isPtzSupported, s => s.IsPTZSupported, nameof(IsPTZSupported), settings);
                UpdateProperty(ref _isPtzEnabled, s => s.IsPTZEnabled, nameof(IsPTZEnabled), settings);
                // Example: maxima of 4, 2 and 8 give 2. With no channels the guard avoids Min
                // throwing on an empty sequence and gives 0.
                InPinsMaxCount = settings.Length > 0 ? settings.Min(s => s.InPinsMaxCount) : 0;
                OutPinsMaxCount = settings.Length > 0 ? settings.Min(s => s.OutPinsMaxCount) : 0;
                UpdateProperty(ref _numInPins, s => s.NumInPins, nameof(NumInPins), settings);
                UpdateProperty(ref _numOutPins, s => s.NumOutPins, nameof(NumOutPins), settings);
                UpdateProperty(ref _isOnvif, s => s.IsOnvif, nameof(IsOnvif), settings);
            }
        }

        /// <summary>
        /// Compares every child's value with the first child's using Equals. Example: Url1 values
        /// "a", "a" give Url1 = "a" and AreUrl1TheSame true, while "a", "b" give null and false.
        /// Both writes go to the base SetProperty and bypass the fan-out overload, so recomputing
        /// never writes back into the children.
        /// </summary>
        private void UpdateProperty<T>(ref T variable, Func<IChannelManualSettings, T> getValue, string propertyName, ref bool theSameVariable, string theSamePropertyName, IChannelManualSettings[] settings)
        {
            // The pattern also sends a null first element to the else branch, which sets the
            // default value and a false flag.
            if (settings.FirstOrDefault() is { } s1)
            {
                var firstValue = getValue(s1);
                var theSame = settings.All(s => Equals(getValue(s), firstValue));
                base.SetProperty(ref variable, theSame ? firstValue : default(T), propertyName);
                base.SetProperty(ref theSameVariable, theSame, theSamePropertyName);
            }
            else
            {
                base.SetProperty(ref variable, default(T), propertyName);
                base.SetProperty(ref theSameVariable, false, theSamePropertyName);
            }
        }

        /// <summary>
        /// Keeps only the URL descriptions offered by every channel, comparing them with the type's
        /// own equality through Intersect. A null list counts as empty, so one channel without a
        /// list empties the result. Example: { A, B, C }, { B, C } and { C, D } give { C }. No
        /// channels give an empty array.
        /// </summary>
        private IReadOnlyList<IPCamURLDescription> DetectPossibleUrls(Func<IChannelManualSettings, IReadOnlyList<IPCamURLDescription>?> getPossibleUrls, IChannelManualSettings[] settings)
        {
            if (settings.FirstOrDefault() is not { } s1)
                return Array.Empty<IPCamURLDescription>();

            var result = getPossibleUrls(s1) ?? Enumerable.Empty<IPCamURLDescription>();

            // Intersect is deferred, so the chain is evaluated only by ToArray below. Intersect
            // also drops duplicates, while a single channel's list is copied as it is.
            foreach (var s in settings.Skip(1))
                result = result.Intersect(getPossibleUrls(s) ?? Enumerable.Empty<IPCamURLDescription>());

            return result.ToArray();
        }

        /// <summary>
        /// Same all-equal rule without a flag. For bool fields a mixed result reads false, the same
        /// as all false, while bool? and int? fields read null.
        /// </summary>
        private void UpdateProperty<T>(ref T variable, Func<IChannelManualSettings, T> getValue, string propertyName, IChannelManualSettings[] settings)
        {
            if (settings.FirstOrDefault() is { } s1)
            {
                var firstValue = getValue(s1);
                var theSame = settings.All(s => Equals(getValue(s), firstValue));
                base.SetProperty(ref variable, theSame ? firstValue : default(T), propertyName);
            }
            else
            {
                base.SetProperty(ref variable, default(T), propertyName);
            }
        }
        
        /// <summary>
        /// Runs for each child's PropertyChanged and recomputes only the aggregate whose name
        /// matches the child's property. Names with no case are ignored. The nameof cases use this
        /// class's property names, so they match only child properties with the same names.
        /// </summary>
        private void SettingsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Drops child events while a monitor is held, as during SaveAsync and
            // InitPropertiesFrom.
            if (_ignorePropertyChangedCounter > 0)
                return;

            switch (args.PropertyName)
            {
                case nameof(BaseModel):
                    UpdateProperty(ref _baseModel, s => s.BaseModel, nameof(BaseModel), _settings);
                    break;
                case nameof(IsMJpegSupported):
                    UpdateProperty(ref _isMJpegSupported, s => s.IsMJpegSupported, nameof(IsMJpegSupported), _settings);
                    break;
                case nameof(CanUseMJpeg):
                    UpdateProperty(ref _canUseMJpeg, s => s.CanUseMJpeg, nameof(CanUseMJpeg), _settings);
                    break;
                case nameof(UseMJpeg):
                    UpdateProperty(ref _useMJpeg, s => s.UseMJpeg, nameof(UseMJpeg), _settings);
                    break;
                case nameof(Url1):
                    UpdateProperty(ref _url1, s => s.Url1, nameof(Url1), ref _areUrl1TheSame, nameof(AreUrl1TheSame), _settings);
                    break;
                case nameof(Url2):
                    UpdateProperty(ref _url2, s => s.Url2, nameof(Url2), ref _areUrl2TheSame, nameof(AreUrl2TheSame), _settings);
                    break;
                case nameof(IsSecondStreamSupported):
                    UpdateProperty(ref _isSecondStreamSupported, s => s.IsSecondStreamSupported, nameof(IsSecondStreamSupported), _settings);
                    break;
                case nameof(IsSecondaryStreamEnabled):
                    UpdateProperty(ref _isSecondaryStreamEnabled, s => s.IsSecondaryStreamEnabled, nameof(IsSecondaryStreamEnabled), _settings);
                    break;
                case nameof(BidirectionalAudioPossibleValues):
                    BidirectionalAudioPossibleValues = _settings.SelectMany(s => s.BidirectionalAudioPossibleValues).Distinct().ToArray();
                    break;
                case nameof(IsBidirectionalAudioSupported):
                    UpdateProperty(ref _isBidirectionalAudioSupported, s => s.IsBidirectionalAudioSupported, nameof(IsBidirectionalAudioSupported), _settings);
                    break;
                case nameof(IsBidirectionalAudioEnabled):
                    UpdateProperty(ref _isBidirectionalAudioEnabled, s => s.IsBidirectionalAudioEnabled, nameof(IsBidirectionalAudioEnabled), _settings);
                    break;
                case nameof(PossibleUrls1):
                    PossibleUrls1 = DetectPossibleUrls(s => s.PossibleUrls1, _settings);
                    break;
                case nameof(PossibleUrls2):
                    PossibleUrls2 = DetectPossibleUrls(s => s.PossibleUrls2, _settings);
                    break;
                case nameof(PortRTSP):
                    UpdateProperty(ref _portRTSP, s => s.PortRTSP, nameof(PortRTSP), ref _arePortRTSPTheSame, nameof(ArePortRTSPTheSame), _settings);
                    break;
                case nameof(IsPortForAudioRequired):
                    UpdateProperty(ref _isPortForAudioRequired, s => s.IsPortForAudioRequired, nameof(IsPortForAudioRequired), _settings);
                    break;
                case nameof(PortForAudio):
                    UpdateProperty(ref _portForAudio, s => s.PortForAudio, nameof(PortForAudio), ref _arePortForAudioTheSame, nameof(ArePortForAudioTheSame), _settings);
                    break;
                case nameof(PortForDetector):
                    UpdateProperty(ref _portForDetector, s => s.PortForDetector, nameof(PortForDetector), ref _arePortForDetectorTheSame, nameof(ArePortForDetectorTheSame), _settings);
                    break;
                case nameof(PortOnvif):
                    UpdateProperty(ref _portOnvif, s => s.PortOnvif, nameof(PortOnvif), ref _arePortOnvifTheSame, nameof(ArePortOnvifTheSame), _settings);
                    break;
                case nameof(UseTCPPossibleValues):
                    UseTCPPossibleValues = _settings.SelectMany(s => s.UseTCPPossibleValues).Distinct().ToArray();
                    break;
                case nameof(UseTCP):
                    UpdateProperty(ref _useTcp, s => s.UseTCP, nameof(UseTCP), _settings);
                    break;
                case nameof(Timeout):
                    UpdateProperty(ref _timeout, s => s.Timeout, nameof(Timeout), ref _areTimeoutTheSame, nameof(AreTimeoutTheSame), _settings);
                    break;
                case nameof(IsAudioSupported):
                    UpdateProperty(ref _isAudioSupported, s => s.IsAudioSupported, nameof(IsAudioSupported), _settings);
                    break;
                case nameof(IsAudioEnabled):
                    UpdateProperty(ref _isAudioEnabled, s => s.IsAudioEnabled, nameof(IsAudioEnabled), _settings);
                    break;
                case nameof(IsPTZSupported):
                    UpdateProperty(ref _isPtzSupported, s => s.IsPTZSupported, nameof(IsPTZSupported), _settings);
                    break;
                case nameof(IsPTZEnabled):
                    UpdateProperty(ref _isPtzEnabled, s => s.IsPTZEnabled, nameof(IsPTZEnabled), _settings);
                    break;
                case nameof(InPinsMaxCount):
                    InPinsMaxCount = _settings.Length > 0 ? _settings.Min(s => s.InPinsMaxCount) : 0;
                    break;
                case nameof(OutPinsMaxCount):
                    OutPinsMaxCount = _settings.Length > 0 ? _settings.Min(s => s.OutPinsMaxCount) : 0;
                    break;
                case nameof(NumInPins):
                    UpdateProperty(ref _numInPins, s => s.NumInPins, nameof(NumInPins), _settings);
                    break;
                case nameof(NumOutPins):
                    UpdateProperty(ref _numOutPins, s => s.NumOutPins, nameof(NumOutPins), _settings);
                    break;
                case nameof(IsOnvif):
                    UpdateProperty(ref _isOnvif, s => s.IsOnvif, nameof(IsOnvif), _settings);
                    break;
                // The change flags use an any-child rule instead of all-equal, so one channel with
                // changes sets the aggregate flag.
                case nameof(HasExternalChanges):
                    UpdateHasExternalChanges();
                    break;
                case nameof(HasUnsavedChanges):
                    UpdateHasUnsavedChanges();
                    break;
            }
        }

        /// <summary>
        /// True when at least one channel reports unsaved changes. Any on an empty array gives
        /// false, so no channels means no unsaved changes.
        /// </summary>
        private void UpdateHasUnsavedChanges()
        {
            HasUnsavedChanges = _settings.Any(s => s.HasUnsavedChanges);
        }

        /// <summary>
        /// Same any-child rule for changes reported from outside the editor.
        /// </summary>
        private void UpdateHasExternalChanges()
        {
            HasExternalChanges = _settings.Any(s => s.HasExternalChanges);
        }
    }
}
