/*
 * Wraps one parsed camera description and exposes it as a read-only model. The constructor builds
 * the URL choice lists once, while the other properties read the wrapped description on each
 * access and supply defaults for unset values. Four shared placeholder models with IsUnknown set
 * are built as static fields, so any lookup can fall back to a generic JPEG, MJPEG, RTSP or ONVIF
 * entry. The media type is taken from the description when it is set and is otherwise mapped from
 * its detector notification setting. Equality and hashing use only the wrapped index and
 * IsUnknown, so two instances built from the same description compare equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using TelreRex.Settings;

namespace TelreRex.IPCamsDesc
{
    public class CameraModelDescription
    {
        /// <summary>
        /// The four placeholders are initialized in declaration order when the class is first used,
        /// and CameraModelDescriptions appends them to every model list it builds.
        /// </summary>
        internal static readonly CameraModelDescription UnknownJpegModel = BuildJpegUnknownModel();
        internal static readonly CameraModelDescription UnknownMJPEGModel = BuildUnknownMJPEGModel();
        internal static readonly CameraModelDescription UnknownRTSPH264Model = BuildUnknownRTSPH264Model();
        internal static readonly CameraModelDescription UnknownOnvifModel = BuildUnknownOnvifModel();

        /// <summary>
        /// Leaves IsUnknown false; only the private constructor below sets it.
        /// </summary>
        internal CameraModelDescription([NotNull] IPCamDescription internalDescription)
        {
            if (internalDescription == null)
            {
                throw new ArgumentNullException("internalDescription");
            }

            InternalDescription = internalDescription;
            PossibleUrls = BuildPossibleUrls(InternalDescription.PossibleUrls, InternalDescription.URL);
            PossibleUrls2 = BuildPossibleUrls(InternalDescription.PossibleUrls2, InternalDescription.URL2);
            // The MJPEG list always has exactly one entry, even when UrlMJPEG is null; that entry
            // then has a null Url and an empty Description.
            PossibleUrlsMJpeg = new[]
            {
                new IPCamURLDescription(InternalDescription.UrlMJPEG)
            };
        }

        /// <summary>
        /// Runs the main constructor first and then marks the instance; only the placeholder
        /// builders below use it.
        /// </summary>
        private CameraModelDescription(bool isUnknown, IPCamDescription internalDescription)
            : this(internalDescription)
        {
            IsUnknown = isUnknown;
        }

        private static CameraModelDescription BuildJpegUnknownModel()
        {
            // The placeholders use empty URL strings, which are not null, so each one gets a
            // single URL choice with an empty Url.
            return new CameraModelDescription(true, new IPCamDescription(0)
            {
                Brand = string.Empty,
                Name = "JPEG",
                URL = string.Empty,
                URL2 = string.Empty,
                MediaType = IPCamMediaType.Jpeg,
                DetectorNotification = DetectorNotification.Disabled
            });
        }

        private static CameraModelDescription BuildUnknownMJPEGModel()
        {
            return new CameraModelDescription(true, new IPCamDescription(1)
            {
                Brand = string.Empty,
                Name = "MJPEG",
                URL = string.Empty,
                URL2 = string.Empty,
                MediaType = IPCamMediaType.MJpeg,
                DetectorNotification = DetectorNotification.Disabled
            });
        }

        private static CameraModelDescription BuildUnknownRTSPH264Model()
        {
            return new CameraModelDescription(true, new IPCamDescription(12)
            {
                Brand = string.Empty,
                Name = "RTSP",
                URL = string.Empty,
                URL2 = string.Empty,
                DetectorNotification = DetectorNotification.Disabled,
                MediaType = IPCamMediaType.RTSP_H264,
                PortRTSP = 554,
                Sound = true
            });
        }

        private static CameraModelDescription BuildUnknownOnvifModel()
        {
            // This is the only placeholder that sets IPPTZ, so IsPtzSupported is true for it and
            // false for the other three.
            return new CameraModelDescription(true, new IPCamDescription(46)
            {
                Brand = string.Empty,
                Name = "ONVIF",
                URL = string.Empty,
                URL2 = string.Empty,
                DetectorNotification = DetectorNotification.Disabled,
                MediaType = IPCamMediaType.OnvifPullPoint,
                IPPTZ = IPCamMediaType.OnvifPullPoint,
                PortRTSP = 554,
                Sound = true
            });
        }

        /// <summary>
        /// Merges the explicit URL list with the single default URL. With no list, the default
        /// alone becomes the list, or the result is empty when the default is null. With a list,
        /// the default is appended only when no entry has the same Url; otherwise the input list is
        /// returned unchanged. Example: [a, b] with c gives [a, b, c], and [a, b] with a gives [a,
        /// b].
        /// </summary>
        private static IReadOnlyList<IPCamURLDescription> BuildPossibleUrls(
            IReadOnlyList<IPCamURLDescription> possibleUrls, string url)
        {
            if (possibleUrls == null || possibleUrls.Count == 0)
            {
                if (url != null)
                {
                    return new[] { new IPCamURLDescription(url) };
                }
                return Array.Empty<IPCamURLDescription>();
            }
            else
            {
                if (url != null && possibleUrls.All(item => item.Url != url))
                {
                    return possibleUrls.Concat(Enumerable.Repeat(new IPCamURLDescription(url), 1)).ToArray();
                }
                else
                {
                    return possibleUrls;
                }
            }
        }

        /// <summary>
        /// Fallback used by MediaType when the description has no explicit media type; any
        /// notification value not listed here maps to 0.
        /// </summary>
        private static int ToMediaType(DetectorNotification value)
        {
            switch (value)
            {
                case DetectorNotification.Disabled:
                    return 10;
                case DetectorNotification.UDP:
                    return 26;
                case DetectorNotification.TCP:
                    return 27;
                default:
                    return 0;
            }
        }

        public bool IsUnknown { get; }

        public bool IsAdam
        {
            get
            {
                return IPCamMediaTypeHelper.IsAdam((IPCamMediaType)MediaType);
            }
        }

        public bool IsCubeFemto
        {
            get
            {
                return IPCamMediaTypeHelper.IsCubeFemto((IPCamMediaType)MediaType);
            }
        }

        /// <summary>
        /// Checks the derived MediaType against three fixed codes instead of going through a
        /// helper.
        /// </summary>
        public bool IsOnvif { get { return MediaType == 0x32 || MediaType == 0x50 || MediaType == 0x53; } }

        public bool IsDominationDahuaEncoder
        {
            get
            {
                return IPCamModelHelper.IsDominationDahuaEncoder((IPCamModelType)CamModel);
            }
        }

        public bool IsDominationDahuaEncoderChannel
        {
            get
            {
                return IPCamModelHelper.IsDominationDahuaEncoderChannel((IPCamModelType)CamModel);
            }
        }

        public string Brand { get { return InternalDescription.Brand; } }

        public string Name { get { return InternalDescription.Name; } }

        public IReadOnlyList<IPCamURLDescription> PossibleUrls { get; }

        public IReadOnlyList<IPCamURLDescription> PossibleUrls2 { get; }

        public IReadOnlyList<IPCamURLDescription> PossibleUrlsMJpeg { get; }

        /// <summary>
        /// The model index doubles as the camera model type, since callers cast it to
        /// IPCamModelType.
        /// </summary>
        internal int CamModel { get { return  InternalDescription.Index; } }

        internal int MediaType 
        { 
            get
            {
                // Example: with MediaType unset and DetectorNotification set to UDP, the result is
                // 26.
                return InternalDescription.MediaType.HasValue
                    ? (int)InternalDescription.MediaType.Value
                    : ToMediaType(InternalDescription.DetectorNotification);
            }
        }

        public bool IsMJpegSupported
        {
            get
            {
                // True when an MJPEG media type is given separately, or when the main media type
                // is already MJPEG or JPEG.
                return InternalDescription.MediaTypeMJPEG != null
                    || InternalDescription.MediaType == IPCamMediaType.MJpeg
                    || InternalDescription.MediaType == IPCamMediaType.Jpeg;
            }   
        }

        /// <summary>
        /// Falls back to the MJPEG type when the description names no separate one.
        /// </summary>
        internal int MediaTypeMJpeg { get { return (int)(InternalDescription.MediaTypeMJPEG ?? IPCamMediaType.MJpeg); } }

        public bool IsSoundSupported { get { return InternalDescription.Sound ?? false; } }

        /// <summary>
        /// Returns the values a two-way audio setting may take for the given server version. The
        /// TVT sender always allows both off and on, while RaySharp and rtspBackAudio allow both
        /// only when the version supports them. Otherwise, Beward intercom models and their aliases
        /// are fixed to on, and every other model is fixed to off. The sender checks run first, so
        /// a Beward model with a supported sender gets both values.
        /// </summary>
        public bool[] GetBidirectionalAudioPossibleValues(DominationVersion version)
        {
            if (this.AudioSender == "TVT") 
            {
                return new[] { false, true }; ;
            }

            //Force too old 2.x releases to not allow to setup Bidirectional Audio for RaySharp.
            if (this.AudioSender == "RaySharp" && TelreRexServerFeatures.IsRaySharpAudioBackChannelSupported(version))
            {
                return new[] { false, true }; ;
            }

            if (this.AudioSender == "rtspBackAudio" && TelreRexServerFeatures.IsRtspBackAudioSupported(version))
            {
                return new[] { false, true }; ;
            }

            var modelType = (IPCamModelType)this.CamModel;

            // AliasesEqual resolves each side through the alias table, so model types registered
            // as aliases of the intercom types also match.
            if (IPCamAliases.AliasesEqual(modelType, IPCamModelType.Beward_Intercom)
            ||  IPCamAliases.AliasesEqual(modelType, IPCamModelType.Beward_B_Intercom))
            {
                return new[] { true };
            }

            return new[] {false};
        }

        internal string OnvifEventsUrl { get { return InternalDescription.OnvifEventsUrl; } }

        internal string AudioSender { get { return InternalDescription.AudioSender; } }

        /// <summary>
        /// Unset ports default to the standard RTSP port 554 and HTTP port 80.
        /// </summary>
        public int PortRTSP
        {
            get { return InternalDescription.PortRTSP ?? 554; }
        }

        public int PortHTTP
        {
            get { return InternalDescription.PortHTTP ?? 80; }
        }

        /// <summary>
        /// A PTZ type of zero counts as no PTZ, the same as an unset one.
        /// </summary>
        public bool IsPtzSupported { get { return InternalDescription.IPPTZ != null && (int)InternalDescription.IPPTZ != 0; } }

        internal int IpPtz { get { return InternalDescription.IPPTZ.HasValue ? (int) InternalDescription.IPPTZ : 0; } }

        public int MaxInPins { get { return InternalDescription.MaxInPins; } }

        public int MaxOutPins { get { return InternalDescription.MaxOutPins; } }

        /// <summary>
        /// Delegates to the version range the description keeps for the server's branch.
        /// </summary>
        public bool IsSupported(DominationVersion version) { return InternalDescription.Supported(version); }

        internal IPCamDescription InternalDescription { get; }

        /// <summary>
        /// Only Index and IsUnknown are compared, so a loaded model and a placeholder with the same
        /// index stay distinct.
        /// </summary>
        protected bool Equals(CameraModelDescription other)
        {
            return object.Equals(InternalDescription.Index, other.InternalDescription.Index) && IsUnknown.Equals(other.IsUnknown);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requiring an exact type match keeps the comparison symmetric when subclasses are
            // involved.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals((CameraModelDescription)obj);
        }

        public override int GetHashCode()
        {
            // Mixes the same two fields that Equals compares, so equal objects get equal hashes;
            // unchecked lets the multiplication wrap instead of throwing in a checked build.
            return unchecked((IsUnknown.GetHashCode() * 397) ^ InternalDescription.Index.GetHashCode());
        }
    }
}
