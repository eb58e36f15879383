/*
 * Wraps one ONVIF video encoder configuration and its options as an editable object for a camera
 * channel. The constructor lists the encodings the options support, builds separate JPEG, H264 and
 * MPEG4 editors from the same native configuration, and picks which encodings are shown. Encoding
 * selects which editor supplies quality, rate control and resolution when BuildNativeConfig
 * assembles a new native configuration. Fields without an editor are copied from the original. The
 * Reset methods return a single editor to the original values.
 */
using Onvif.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Settings.Onvif
{
    public class VideoEncoderSettings : NotifyObject, IEquatable<VideoEncoderSettings>
    {
        public int Index { get; }
        public string Name => _nativeConfig.Name;

        private VideoEncoding _encoding;
        public VideoEncoding Encoding
        {
            get => _encoding;
            set => SetProperty(ref _encoding, value);
        }

        /// <summary>
        /// Built in the fixed order JPEG, H264, MPEG4, from whichever option sections are non-null.
        /// </summary>
        public IReadOnlyList<VideoEncoding> EncodingAvailable { get; }
        public IReadOnlyList<VideoEncoding> DisplayedEncoding { get; }

        public JPEGVideoEncoderConfiguration JPEGVideoEncoderConfiguration { get; private set; }
        public H264VideoEncoderConfiguration H264VideoEncoderConfiguration { get; private set; }
        public MPEG4VideoEncoderConfiguration MPEG4VideoEncoderConfiguration { get; private set; }

        private readonly VideoEncoderConfiguration _nativeConfig;

        private readonly VideoEncoderConfigurationOptions _options;

        private readonly DominationVersion _serverVersion;

        internal VideoEncoderSettings(VideoEncoderConfiguration cfg, int index, VideoEncoderConfigurationOptions options, DominationVersion serverVersion)
        {
            _nativeConfig = cfg;
            Index = index;
            _options = options;
            _serverVersion = serverVersion;

            // Converted from the ONVIF enum by a numeric cast.
            Encoding = (VideoEncoding)cfg.Encoding;
            
            List<VideoEncoding> encodingAvailable = new(3);
            if (options.JPEG != null)
            {
                encodingAvailable.Add(VideoEncoding.JPEG);
            }

            if (options.H264 != null)
            {
                encodingAvailable.Add(VideoEncoding.H264);
            }

            if (options.MPEG4 != null)
            {
                encodingAvailable.Add(VideoEncoding.MPEG4);
            }
            EncodingAvailable = encodingAvailable.ToArray();

            // Keeps the current encoding, H264, and JPEG only when the server version supports
            // MJPEG over RTSP. Example: with all three in the options, current MPEG4 and an older
            // server, the result is [H264, MPEG4]. This is computed once, from the native
            // encoding, and is not updated when Encoding changes later.
            DisplayedEncoding = EncodingAvailable.Where(
                encoding => encoding == Encoding ||
                IsMjpegOverRtspSupported(encoding)
            ).ToArray();

            JPEGVideoEncoderConfiguration = new JPEGVideoEncoderConfiguration(cfg, options);
            H264VideoEncoderConfiguration = new H264VideoEncoderConfiguration(cfg, options);
            MPEG4VideoEncoderConfiguration = new MPEG4VideoEncoderConfiguration(cfg, options);

            // && binds tighter than ||, so H264 qualifies on its own while JPEG also needs the
            // version check.
            bool IsMjpegOverRtspSupported(VideoEncoding encoding) => encoding == VideoEncoding.H264 || TelreRexServerFeatures.IsMjpegOverRtspSupported(serverVersion) && encoding == VideoEncoding.JPEG;
        }

        /// <summary>
        /// The constructor rebuilds everything from the native config; the initializer then
        /// replaces Encoding and the three editors with copies of this instance's.
        /// DisplayedEncoding in the copy still follows the native encoding.
        /// </summary>
        public VideoEncoderSettings Clone()
        {
            return new VideoEncoderSettings(_nativeConfig, Index, _options, _serverVersion)
            {
                Encoding = Encoding,
                H264VideoEncoderConfiguration = H264VideoEncoderConfiguration.Clone(_nativeConfig, _options),
                JPEGVideoEncoderConfiguration = JPEGVideoEncoderConfiguration.Clone(_nativeConfig, _options),
                MPEG4VideoEncoderConfiguration = MPEG4VideoEncoderConfiguration.Clone(_nativeConfig, _options)
            };
        }

        /// <summary>
        /// Re-initializes this editor from the configuration the object was built with; the other
        /// editors and Encoding are untouched.
        /// </summary>
        public void ResetJPEGVideoEncoderConfiguration()
        {
            JPEGVideoEncoderConfiguration.InitFrom(_nativeConfig);
        }

        public void ResetH264VideoEncoderConfiguration()
        {
            H264VideoEncoderConfiguration.InitFrom(_nativeConfig);
        }

        public void ResetMPEG4VideoEncoderConfiguration()
        {
            MPEG4VideoEncoderConfiguration.InitFrom(_nativeConfig);
        }

        /// <summary>
        /// Identity fields, Multicast, SessionTimeout and the MPEG4 section come from the original.
        /// The H264 section always comes from the H264 editor, whatever Encoding is.
        /// </summary>
        internal VideoEncoderConfiguration BuildNativeConfig()
        {
            return new VideoEncoderConfiguration()
            {
                token = _nativeConfig.token,
                UseCount = _nativeConfig.UseCount,
                Name = _nativeConfig.Name,
                Any = _nativeConfig.Any,
                AnyAttr = _nativeConfig.AnyAttr,
                Encoding = (global::Onvif.Services.VideoEncoding)Encoding,
                H264 = H264VideoEncoderConfiguration.BuildNativeConfig(),
                MPEG4 = _nativeConfig.MPEG4,
                Multicast = _nativeConfig.Multicast,
                Quality = GetActualQuality(),
                RateControl = GetActualRateControl(),
                Resolution = GetActualResolution(),
                SessionTimeout = _nativeConfig.SessionTimeout
            };
        }

        /// <summary>
        /// Falls back to the original value when Encoding is none of the three handled encodings.
        /// </summary>
        private float GetActualQuality() => GetActualCfg()?.Quality ?? _nativeConfig.Quality;

        private VideoRateControl GetActualRateControl()
        {
            var actual = GetActualCfg();
            return actual == null ? _nativeConfig.RateControl : new VideoRateControl()
            {
                FrameRateLimit = actual.FrameRateLimit,
                EncodingInterval = actual.EncodingInterval,
                BitrateLimit = actual.BitrateLimit
            };
        }

        private VideoResolution GetActualResolution()
        {
            var actual = GetActualCfg();
            // Width and Height are copied into a new object, so later edits to the editor do not
            // change the built configuration.
            return actual == null ? _nativeConfig.Resolution : new VideoResolution()
            {
                Width = actual.Resolution.Width,
                Height = actual.Resolution.Height
            };
        }

        private VideoEncoderConfigurationBase GetActualCfg() => Encoding switch
        {
            VideoEncoding.JPEG => JPEGVideoEncoderConfiguration,
            VideoEncoding.H264 => H264VideoEncoderConfiguration,
            VideoEncoding.MPEG4 => MPEG4VideoEncoderConfiguration,
            _ => null
        };

        public bool Equals(VideoEncoderSettings other)
        {
            if (other == null)
            {
                return false;
            }

            if (this == other)
            {
                return true;
            }

            // Compares Encoding and all three editors, including inactive ones; Index and Name are
            // not compared.
            return Encoding == other.Encoding && JPEGVideoEncoderConfiguration.Equals(other.JPEGVideoEncoderConfiguration) && H264VideoEncoderConfiguration.Equals(other.H264VideoEncoderConfiguration) && MPEG4VideoEncoderConfiguration.Equals(other.MPEG4VideoEncoderConfiguration);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (this == obj)
            {
                return true;
            }

            // Requires the exact runtime type before delegating to the typed overload.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((VideoEncoderSettings)obj);
        }
    }
}
