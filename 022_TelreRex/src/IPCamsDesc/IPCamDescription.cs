/*
 * Carries one camera model's settings as mutable fields that the descriptions reader fills in.
 * Null, and zero for the pin counts, mean "not given", which lets CopyFromAutonym complete an
 * alias from the model it stands for. Supported then picks the version range that matches the
 * server's branch.
 */
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.IPCamsDesc
{
    internal class IPCamDescription
    {
        /// <summary>
        /// Fixed at construction; CopyFromAutonym never overwrites it, nor Brand or Name, so an
        /// alias keeps its own identity.
        /// </summary>
        public readonly int Index;

        public string Brand;

        public string Name;

        public string URL;

        public string URL2;

        public IReadOnlyList<IPCamURLDescription> PossibleUrls;

        public IReadOnlyList<IPCamURLDescription> PossibleUrls2;

        /// <summary>
        /// Only consulted when MediaType is null, to derive a media type number.
        /// </summary>
        public DetectorNotification DetectorNotification;

        public bool IsCamWithSound
        {
            get
            {
                // An explicit Sound value wins; otherwise the result is true if any possible URL
                // declares sound, and false when there are no URLs.
                return Sound ?? (PossibleUrls?.Any(d => d.Sound ?? false) ?? false);
            }
        }

        public bool? Sound;

        public IPCamMediaType? IPPTZ;

        /// <summary>
        /// When null, CameraModelDescription derives the media type from DetectorNotification
        /// instead.
        /// </summary>
        public IPCamMediaType? MediaType;

        public int? PortHTTP;

        /// <summary>
        /// One version range per server branch; Supported consults exactly one of them.
        /// </summary>
        public VersionsRange ServerVersion16;
        public VersionsRange ServerVersion17;
        public VersionsRange ServerVersion18;
        public VersionsRange ServerVersion19;
        public VersionsRange ServerVersion2x;

        /// <summary>
        /// Branches are checked from newest to oldest, and a version that matches none of 2x, 19,
        /// 18 or 17 is judged by ServerVersion16.
        /// </summary>
        public bool Supported(DominationVersion version)
        {
            if (TelreRexServerFeatures.Branch2x(version))
            {
                return VersionsHelper.InRange(version, ServerVersion2x);
            }

            if (TelreRexServerFeatures.Branch19(version))
            {
                return VersionsHelper.InRange(version, ServerVersion19);
            }

            if (TelreRexServerFeatures.Branch18(version))
            {
                return VersionsHelper.InRange(version, ServerVersion18);
            }

            if (TelreRexServerFeatures.Branch17(version))
            {
                return VersionsHelper.InRange(version, ServerVersion17);
            }

            return VersionsHelper.InRange(version, ServerVersion16);
        }

        public int? PortRTSP;

        public string UrlMJPEG;

        public PTZBehaviorSettings PTZBehavior;

        public bool UrlFixed;

        public int? PortOnVif;

        public IPCamMediaType? MediaTypeMJPEG;

        public int MaxInPins;

        public int MaxOutPins;
        public bool IsAnalytic;

        public string OnvifEventsUrl;

        public string AudioSender;

        public IPCamDescription(int index)
        {
            this.Index = index;
        }

        /// <summary>
        /// Copies every field this description leaves unset from the model it aliases and keeps the
        /// alias's own values. For example, an alias with a null URL and a PortHTTP of 8080 takes
        /// the autonym's URL but keeps 8080. Because zero means unset for the pin counts, an alias
        /// cannot keep an explicit zero when the autonym has a nonzero count.
        /// </summary>
        public void CopyFromAutonym(IPCamDescription autonymDesc)
        {
            if (this.URL == null)
                this.URL = autonymDesc.URL;
            if (this.URL2 == null)
                this.URL2 = autonymDesc.URL2;
            if (this.PossibleUrls == null)
                this.PossibleUrls = autonymDesc.PossibleUrls;
            if (this.PossibleUrls2 == null)
                this.PossibleUrls2 = autonymDesc.PossibleUrls2;
            if (!this.Sound.HasValue)
                this.Sound = autonymDesc.Sound;
            if (!this.IPPTZ.HasValue)
                this.IPPTZ = autonymDesc.IPPTZ;
            // DetectorNotification is never copied directly; it is recomputed from the copied
            // media type so the two stay in step.
            if (!this.MediaType.HasValue)
            {
                this.MediaType = autonymDesc.MediaType;
                this.DetectorNotification = IPCamDescriptionsReader.GetDetectorNotification(this.MediaType);
            }

            if (!this.PortHTTP.HasValue)
                this.PortHTTP = autonymDesc.PortHTTP;
            if (this.ServerVersion16 == null)
                this.ServerVersion16 = autonymDesc.ServerVersion16;
            if (this.ServerVersion17 == null)
                this.ServerVersion17 = autonymDesc.ServerVersion17;
            if (this.ServerVersion18 == null)
                this.ServerVersion18 = autonymDesc.ServerVersion18;
            if (this.ServerVersion19 == null)
                this.ServerVersion19 = autonymDesc.ServerVersion19;
            if (this.ServerVersion2x == null)
                this.ServerVersion2x = autonymDesc.ServerVersion2x;

            if (!this.PortRTSP.HasValue)
                this.PortRTSP = autonymDesc.PortRTSP;
            if (this.UrlMJPEG == null)
                this.UrlMJPEG = autonymDesc.UrlMJPEG;
            if (this.PTZBehavior == null)
                this.PTZBehavior = autonymDesc.PTZBehavior;
            // The boolean flags are ORed, so they are true when either description sets them.
            this.UrlFixed |= autonymDesc.UrlFixed;
            if (!this.PortOnVif.HasValue)
                this.PortOnVif = autonymDesc.PortOnVif;
            if (!this.MediaTypeMJPEG.HasValue)
                this.MediaTypeMJPEG = autonymDesc.MediaTypeMJPEG;
            if (this.MaxInPins == 0)
                this.MaxInPins = autonymDesc.MaxInPins;
            if (this.MaxOutPins == 0)
                this.MaxOutPins = autonymDesc.MaxOutPins;
            this.IsAnalytic |= autonymDesc.IsAnalytic;

            if (this.OnvifEventsUrl == null)
                this.OnvifEventsUrl = autonymDesc.OnvifEventsUrl;

            if (this.AudioSender == null)
                this.AudioSender = autonymDesc.AudioSender;
        }
    }
}
