/*
 * Holds a snapshot of one channel's primary IP-camera connection settings: model, media type,
 * stream URLs, ports, TCP flag, timeout, profile token and IP PTZ mode. The snapshot is loaded
 * from a TelreRexChannel and can be refilled from ONVIF discovery results or from a DTO record.
 * ApplyAsync compares a clone of the snapshot with the server's current channel and writes one
 * channel key for each value that differs, then returns that clone. A nested watcher re-raises
 * change notifications for a fixed set of channel property names and for the PTZ IPPtz property.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.IPCamsDesc;

namespace TelreRex.Settings.Onvif
{
    public class IpCameraPrimarySettingsOnServer : ChannelSettingOnServerBase<IpCameraPrimarySettingsOnServer>
    {
        /// <summary>
        /// Captured once at construction and carried into clones; only the IP PTZ calculation reads
        /// it, while ApplyAsync checks the version of the server it is given.
        /// </summary>
        private readonly DominationVersion _serverVersion;

        public int PortOnvif { get; set; }

        public int CamModel { get; set; }
        
        public int MediaType { get; set; }
        
        public string URL { get; set; }
        
        public string URL2 { get; set; }

        public string URL3 { get; set; }

		public string OnvifEventsUrl { get; set; }

        public int PortRTSP { get; set; }
        
        public int PortForDetector { get; set; }
        
        public int PortForAudio { get; set; }
        
        public bool UseTcp { get; set; }
        
        public int Timeout { get; set; }

		public string OnvifProfileToken { get; set; }

		/// <summary>
		/// Holds an IPCamMediaType value as an int; being private, it is set only by the
		/// constructor, CopyFrom, RecalculateIpPtz and the Clone initializer.
		/// </summary>
		private int IpPtz { get; set; }

		/// <summary>
		/// Any value other than Unknown or Disabled counts as enabled, including Auto.
		/// </summary>
		public bool IsIpPtzEnabled => this.IpPtz != (int)IPCamMediaType.Unknown && this.IpPtz != (int)IPCamMediaType.Disabled;

		/// <summary>
		/// Null strings from the channel become empty strings, so the snapshot never starts with
		/// null URLs, events URL or profile token.
		/// </summary>
		public IpCameraPrimarySettingsOnServer(TelreRexChannel camera) : base(camera.ChannelID)
        {
            _serverVersion = camera.Server.Version;
            CamModel = camera.CamModel;
            MediaType = camera.MediaType;
            URL = camera.Url ?? String.Empty;
            URL2 = camera.Url2 ?? String.Empty;
            URL3 = camera.Url3 ?? String.Empty;
			OnvifEventsUrl = camera.OnvifEventsUrl ?? String.Empty;
            PortRTSP = camera.Port;
            PortForDetector = camera.Port2;
            PortOnvif = camera.PortOnvif;
            PortForAudio = camera.PortHttp;
            // True only when both streams use TCP; a channel with just one TCP stream loads as
            // false, and applying that writes false to the stream that had true.
            UseTcp = camera.UseTcpMainStream && camera.UseTcpSubStream;
            Timeout = camera.Timeout;
            OnvifProfileToken = camera.OnvifProfileToken ?? String.Empty;
            IpPtz = camera.Ptz.IPPtz;
        }

        /// <summary>
        /// Used by Clone, which sets the remaining settings through its object initializer.
        /// </summary>
        private IpCameraPrimarySettingsOnServer(int channelId, int portOnvif, DominationVersion serverVersion) : base(channelId)
        {
            _serverVersion = serverVersion;
            PortOnvif = portOnvif;
        }

		/// <summary>
		/// Completes synchronously and returns an already finished task; every comparison uses the
		/// channel object read once before any value is written.
		/// </summary>
		internal override Task<IpCameraPrimarySettingsOnServer> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
        {
			if (ChannelId >= server.Channels.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            var origChannel = server.Channels[ChannelId];
            // Works on a clone so that clearing the events URL below does not change this
            // instance, and the returned object shows exactly what was compared and written.
            var clone = Clone();

            if (clone.CamModel != origChannel.CamModel)
            {
                SetChannelValue(server, "video.input.[{0}].cammodel", clone.CamModel);
            }

            if (clone.MediaType != origChannel.MediaType)
            {
                SetChannelValue(server, "video.input.[{0}].mediatype", clone.MediaType);
            }

            if (!AreStringSettingsEqual(clone.URL, origChannel.Url))
            {
                SetChannelValue(server, "video.input.[{0}].url", clone.URL);
            }

            if (!AreStringSettingsEqual(clone.URL2, origChannel.Url2))
            {
                SetChannelValue(server, "video.input.[{0}].url2", clone.URL2);
            }

			if (!AreStringSettingsEqual(clone.URL3, origChannel.Url3))
            {
                SetChannelValue(server, "video.input.[{0}].url3", clone.URL3);
            }

			// On server versions that ignore the events URL, the clone's value becomes null;
			// whether a write follows then depends on how AreStringSettingsEqual compares null
			// with the channel's current value.
			if (TelreRexServerFeatures.IsOnvifEventsUrlIgnored(server.Version))
            {
                clone.OnvifEventsUrl = null;
            }

			if (!AreStringSettingsEqual(clone.OnvifEventsUrl, origChannel.OnvifEventsUrl))
			{
				SetChannelValue(server, "video.input.[{0}].onvif_events_url", clone.OnvifEventsUrl);
			}

            if (clone.PortRTSP != origChannel.Port)
            {
                SetChannelValue(server, "video.input.[{0}].port", clone.PortRTSP);
            }

            if (clone.PortForDetector != origChannel.Port2)
            {
                SetChannelValue(server, "video.input.[{0}].port2", clone.PortForDetector);
            }

            if (clone.PortOnvif != origChannel.PortOnvif)
            {
                SetChannelValue(server, "video.input.[{0}].portOnvif", clone.PortOnvif);
            }

            if (clone.PortForAudio != origChannel.PortHttp)
            {
                SetChannelValue(server, "video.input.[{0}].portHttp", clone.PortForAudio);
			} 

			// The single UseTcp flag is compared with each stream flag separately, so each key is
			// written only for a stream whose flag differs.
			if (clone.UseTcp != origChannel.UseTcpMainStream)
            {
                SetChannelValue(server, "video.input.[{0}].usetcp", clone.UseTcp);
            }

            if (clone.UseTcp != origChannel.UseTcpSubStream)
            {
                SetChannelValue(server, "video.input.[{0}].usetcp2", clone.UseTcp);
            }

            if (clone.Timeout != origChannel.Timeout)
            {
                SetChannelValue(server, "video.input.[{0}].timeout", clone.Timeout);
            }

            if (!AreStringSettingsEqual(clone.OnvifProfileToken, origChannel.OnvifProfileToken))
            {
                SetChannelValue(server, "video.input.[{0}].onvifProfileToken", clone.OnvifProfileToken);
            }

            if (clone.IpPtz != origChannel.Ptz.IPPtz)
            {
                SetChannelValue(server, "video.input.[{0}].ptz.ipptz", clone.IpPtz);
            }

			return Task.FromResult(clone);
        }

        public IpCameraPrimarySettingsOnServer Clone() => new IpCameraPrimarySettingsOnServer(ChannelId, PortOnvif, _serverVersion)
        {
            CamModel = this.CamModel,
            MediaType = this.MediaType,
            URL = this.URL,
            URL2 = this.URL2,
            URL3 = this.URL3,
			OnvifEventsUrl = this.OnvifEventsUrl,
            PortRTSP = this.PortRTSP,
            PortForDetector = this.PortForDetector, 
            PortOnvif = this.PortOnvif,
            PortForAudio = this.PortForAudio,
            UseTcp = this.UseTcp,
            Timeout = this.Timeout,
            OnvifProfileToken = this.OnvifProfileToken,
            IpPtz = this.IpPtz
        };

        /// <summary>
        /// Switches the snapshot to the ONVIF model and picks the pull-point media type when the
        /// camera reports pull-point support. URL3, PortForDetector, PortOnvif and Timeout keep
        /// their values, and the IP PTZ mode is recalculated last because it is compared with the
        /// MediaType just set.
        /// </summary>
        public void CopyFrom(OnvifPrimaryConfigOnCamera primaryConfig, OnvifPtzConfigOnCamera ptzConfig, bool isGpioInUse, bool isPtzInUse)
        {
            CamModel = (int)IPCamModelType.Onvif;
            var mediaType = primaryConfig.Events_PullPointSupport ? IPCamMediaType.OnvifPullPoint : IPCamMediaType.ONVIF;
            MediaType = (int)mediaType;

            // A URL is kept if it matches any discovered URI; otherwise it takes the first URI
            // (the second for URL2), or empty. With discovered [a, b], URL b and URL2 c, URL stays
            // b and URL2 becomes b. With no URIs, All is true and both become empty.
            if (primaryConfig.PossibleUrls.All(url => url.Uri != URL))
            {
                URL = primaryConfig.PossibleUrls.Count > 0 ? primaryConfig.PossibleUrls[0].Uri : String.Empty;
            }

            if (primaryConfig.PossibleUrls.All(url => url.Uri != URL2))
            {
                URL2 = primaryConfig.PossibleUrls.Count > 1 ? primaryConfig.PossibleUrls[1].Uri : String.Empty;
            }

            PortRTSP = primaryConfig.PortRTSP;
            PortForAudio = primaryConfig.PortHTTP;
            UseTcp = true;
            // The events URL is taken from the camera only with pull-point support; otherwise it
            // is cleared.
            OnvifEventsUrl = primaryConfig.Events_PullPointSupport ? primaryConfig.Events_XAddr : String.Empty;
            OnvifProfileToken = primaryConfig.OnvifProfileToken;
            RecalculateIpPtz(primaryConfig, ptzConfig, isGpioInUse, isPtzInUse);
        }

        /// <summary>
        /// Makes the private IpPtz available to callers; CopyFrom(DTO) restores every field from
        /// it, including IpPtz.
        /// </summary>
        public DTO GetDTO() => new DTO(this.PortOnvif, this.CamModel, this.MediaType, this.URL, this.URL2, this.URL3,
                                       this.OnvifEventsUrl, this.PortRTSP, this.PortForDetector, this.PortForAudio,
                                       this.UseTcp, this.Timeout, this.OnvifProfileToken, this.IpPtz);

        public void CopyFrom(DTO dto)
        {
            PortOnvif = dto.PortOnvif;
            CamModel = dto.CamModel;
            MediaType = dto.MediaType;
            URL = dto.URL;
            URL2 = dto.URL2;
            URL3 = dto.URL3;
            OnvifEventsUrl = dto.OnvifEventsUrl;
            PortRTSP = dto.PortRTSP;
            PortForDetector = dto.PortForDetector;
            PortForAudio = dto.PortForAudio;
            UseTcp = dto.UseTcp;
            Timeout = dto.Timeout;
            OnvifProfileToken = dto.OnvifProfileToken;
            IpPtz = dto.IpPtz;
        }

        /// <summary>
        /// When the computed mode equals the current MediaType, Auto is stored instead. Example:
        /// pull-point supported, GPIO in use, no PTZ, relay type unsupported gives OnvifPullPoint;
        /// CopyFrom also set MediaType to OnvifPullPoint, so IpPtz becomes Auto.
        /// </summary>
        public void RecalculateIpPtz(OnvifPrimaryConfigOnCamera primaryConfig, OnvifPtzConfigOnCamera ptzConfig, bool isGpioInUse, bool isPtzInUse)
        {
            int origIpPtz = (int) CalcIpPtz(ptzConfig.IsPTZ, primaryConfig.Events_PullPointSupport, isGpioInUse,
                                            isPtzInUse, _serverVersion);
            IpPtz = origIpPtz == MediaType ? (int)IPCamMediaType.Auto : origIpPtz;
        }

        /// <summary>
        /// GPIO counts only when pull-point events are supported, and PTZ only when the camera
        /// supports PTZ. With neither the result is Jpeg. With GPIO alone, on a server that
        /// supports the relay type, the result is OnvifRelaysOnly. Any other case with GPIO gives
        /// OnvifPullPoint. With PTZ alone it gives OnvifPullPoint if pull-point is supported, else
        /// ONVIF.
        /// </summary>
        private static IPCamMediaType CalcIpPtz(bool isPtzSupported, bool isPullPointSupported, bool isGpioInUse, bool isPtzInUse, 
                                                DominationVersion serverVersion)
        {
            isGpioInUse &= isPullPointSupported;
            isPtzInUse &= isPtzSupported;

            if (!isGpioInUse && !isPtzInUse)
            {
                return IPCamMediaType.Jpeg;
            }

            if (TelreRexServerFeatures.IsOnvifRelayMediaTypeSupported(serverVersion) && isGpioInUse && !isPtzInUse)
            {
                return IPCamMediaType.OnvifRelaysOnly;
            }

            if (isGpioInUse)
            {
                return IPCamMediaType.OnvifPullPoint;
            }

            if (isPullPointSupported)
            {
                return IPCamMediaType.OnvifPullPoint;
            }

            return IPCamMediaType.ONVIF;
        }

        /// <summary>
        /// Compares every setting, including the private IpPtz, with strings going through
        /// AreStringSettingsEqual; ChannelId and the captured server version are not compared.
        /// </summary>
        public bool Equals(IpCameraPrimarySettingsOnServer other)
        {
            return CamModel == other.CamModel &&
                   MediaType == other.MediaType &&
                   AreStringSettingsEqual(URL, other.URL) &&
                   AreStringSettingsEqual(URL2, other.URL2) &&
                   AreStringSettingsEqual(URL3, other.URL3) &&
                   AreStringSettingsEqual(OnvifEventsUrl, other.OnvifEventsUrl) &&
                   PortRTSP == other.PortRTSP &&
                   PortForDetector == other.PortForDetector &&
                   PortOnvif == other.PortOnvif &&
                   PortForAudio == other.PortForAudio &&
                   UseTcp == other.UseTcp &&
                   Timeout == other.Timeout &&
                   AreStringSettingsEqual(OnvifProfileToken, other.OnvifProfileToken) &&
                   IpPtz == other.IpPtz;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact runtime type, so an instance of a derived type never equals a
            // base instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((IpCameraPrimarySettingsOnServer)obj);
        }

        /// <summary>
        /// The watcher subscribes to channel events as it is created; the caller must Dispose it to
        /// detach the handlers, otherwise the channel keeps it reachable.
        /// </summary>
        public static IPropertyWatcher CreateWatcher(TelreRexChannel channel) => new Watcher(channel);

        public record DTO(int PortOnvif, int CamModel, int MediaType, string URL, string URL2, string URL3,
                          string OnvifEventsUrl, int PortRTSP, int PortForDetector, int PortForAudio,
                          bool UseTcp, int Timeout, string OnvifProfileToken, int IpPtz);

        private class Watcher : PropertyWatcherBase
        {
            private readonly TelreRexChannel _channel;

            public Watcher(TelreRexChannel channel)
            {
                _channel = channel;
                _channel.PropertyChanged += ChannelOnPropertyChanged;
                // Both the channel and its PTZ object are subscribed, so a change to either can be
                // reported to listeners.
                _channel.Ptz.PropertyChanged += PtzOnPropertyChanged;
            }

            public override void Dispose()
            {
                // Unsubscribes from the PTZ object the channel holds at disposal time before the
                // base cleanup runs.
                _channel.PropertyChanged -= ChannelOnPropertyChanged;
                _channel.Ptz.PropertyChanged -= PtzOnPropertyChanged;
                base.Dispose();
            }

            /// <summary>
            /// Re-raises the event with its original sender and arguments only for the listed
            /// property names; any other channel property change is ignored.
            /// </summary>
            private void ChannelOnPropertyChanged(object sender, PropertyChangedEventArgs args)
            {
                switch (args.PropertyName)
                {
                    case nameof(TelreRexChannel.CamModel):
                    case nameof(TelreRexChannel.PortHttp):
                    case nameof(TelreRexChannel.MediaType):
                    case nameof(TelreRexChannel.PortOnvif):
                    case nameof(TelreRexChannel.Url):
                    case nameof(TelreRexChannel.Url2):
                    case nameof(TelreRexChannel.Port):
                    case nameof(TelreRexChannel.OnvifEventsUrl):
                    case nameof(TelreRexChannel.Port2):
                    case nameof(TelreRexChannel.OnvifProfileToken):
                    case nameof(TelreRexChannel.OnvifImagingXAddr):
                    case nameof(TelreRexChannel.OnvifVideoSourceToken):
                        InvokePropertyChanged(sender, args);
                        break;
                }
            }

            private void PtzOnPropertyChanged(object sender, PropertyChangedEventArgs args)
            {
                switch (args.PropertyName)
                {
                    // The PTZ property is matched by a string literal, so renaming that property
                    // would silently stop these notifications.
                    case "IPPtz":
                        InvokePropertyChanged(sender, args);
                        break;
                }
            }
        }
    }
}
