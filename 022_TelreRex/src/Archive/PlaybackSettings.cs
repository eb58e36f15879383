/*
 * Holds the state of one archive playback request for a subscription: position, direction, speed,
 * skip interval, per-channel play flags, and the log and user-action switches. The constructor
 * connects to the server and sizes the channel list from the server version. CreateFilter packs
 * the per-channel flags into masks and the misc flags into a MiscMask to build a StorageFilter.
 * CreateChannelsTimeGapsFilter builds a second filter from the export time gaps. SequenceID stamps
 * a request so that incoming packets can be matched to it with Verify, and Copy and
 * AreFiltersEqual let a caller clone settings and check whether the filter part changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;

using TelreRex.Utils;

namespace TelreRex.Archive
{
    public class PlaybackSettings
    {
        public TelreRexArchiveSubscription Subscription { get; }
        public IReadOnlyList<ArchiveChannel> Channels { get; }

        // Флаг принудительной перемотки
        public bool ForceRewind { get; set; }
        // Флаг приема онлайнового видео
        public bool ReceivePreviews { get; set; }

        public DateTime Position { get; set; }
        public ArchivePlayDirection Direction { get; set; }
        public int SkipSecondsCount { get; set; }
        public StreamSpeed Speed { get; set; }
        public bool Log { get; set; }
        public bool UserActions { get; set; }

        /// <summary>
        /// True when neither Log nor UserActions is set and no channel reports a play mode, so the
        /// filter would request nothing.
        /// </summary>
        internal bool IsEmptyFilter => !Log && !UserActions && !Channels.Any(ch => ch.HasPlayModes());
        /// <summary>
        /// Only the record, alarm and motion flags count as video, so channels with audio or
        /// analytics alone leave this false.
        /// </summary>
        internal bool HasVideoToPlay
        {
            get { return Channels.Any(c => c.IsPlayRecord || c.IsPlayAlarm || c.IsPlayMotion); }
        }

        /// <summary>
        /// Copy carries this over, so a copy matches the same packets in Verify.
        /// </summary>
        internal int SequenceID { get; set; }

        [PublicAPI]
        public bool Verify(MediaPacket message)
        {
            // A packet stamped with any other PlayerSequenceID, such as one from an earlier
            // request, fails this check.
            return SequenceID == message.PlayerSequenceID;
        }

        [PublicAPI]
        public bool Verify(int sequenceID)
        {
            return SequenceID == sequenceID;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null subscription. EnsureConnected runs before
        /// srv.Version is read, because the channel count depends on that version. Speed keeps the
        /// struct default (AllChannels false, FullStreamChannel null), which equals
        /// AllChannelsOnlyKeyFrames.
        /// </summary>
        public PlaybackSettings([NotNull] TelreRexArchiveSubscription subscription)
        {
            if(subscription == null) throw new ArgumentNullException(nameof(subscription));
            this.Subscription = subscription;
            var srv = this.Subscription.Archive.Server;
            srv.EnsureConnected();

            this.Direction = ArchivePlayDirection.Stop;
            this.Channels = CreateChannels(srv.Version);

            this.Position = DateTime.Now - TimeSpan.FromMinutes(5);
        }

        [Pure]
        static IReadOnlyList<ArchiveChannel> CreateChannels(DominationVersion version)
        {
            // Creates one channel per index from 0 to MaxCams minus one; for example, a result of
            // 16 gives channels 0 through 15.
            ArchiveChannel[] channels = new ArchiveChannel[TelreRexServerFeatures.MaxCams(version)];
            for (int i = 0; i < channels.Length; i++)
            {
                channels[i] = new ArchiveChannel(i);
            }
            return channels;
        }

        public PlaybackSettings Copy()
        {
            // Going through the constructor calls EnsureConnected again and builds fresh channels.
            // ForceRewind and ReceivePreviews are not in this list, so they come out false.
            PlaybackSettings newSettings = new PlaybackSettings(this.Subscription)
            {
                Direction = this.Direction,
                Position = this.Position,
                SkipSecondsCount = this.SkipSecondsCount,
                Speed = this.Speed,
                SequenceID = this.SequenceID,
                Log = this.Log,
                UserActions = this.UserActions,
            };
            // Indexes the new list with this list's count. Both lists come from CreateChannels for
            // the same server, so their lengths match while the server version is unchanged.
            for (int i = 0; i < this.Channels.Count; i++)
            {
                Channels[i].CopyTo(newSettings.Channels[i]);
            }
            return newSettings;
        }

        /// <summary>
        /// Position, Direction, Speed and SequenceID are not compared, so a change to any of them
        /// alone still counts as equal filters.
        /// </summary>
        internal bool AreFiltersEqual(PlaybackSettings other)
        {
            bool miscFlagsTheSame = this.Log == other.Log && this.UserActions == other.UserActions;
            if (!miscFlagsTheSame)
                return false;
            if(this.SkipSecondsCount != other.SkipSecondsCount)
                return false;
            // Compares the channels pairwise in order, using the Equals of ArchiveChannel.
            return this.Channels.SequenceEqual(other.Channels);
        }

        internal StorageFilter CreateFilter()
        {
            // Each mask gets one bool per channel in channel order, so index i of every mask
            // describes channel i.
            var cameraMask = new TelreRexMask(this.Channels.Select(c => c.IsPlayRecord).ToArray());
            var alarmMask = new TelreRexMask(this.Channels.Select(c => c.IsPlayAlarm).ToArray());
            var motionMask = new TelreRexMask(this.Channels.Select(c => c.IsPlayMotion).ToArray());
            var audioMask = new TelreRexMask(this.Channels.Select(c => c.IsPlayAudio).ToArray());
            // A channel in MessagesWithFrames mode is set in both this mask and the with-video
            // mask below, while other non-None modes appear only here.
            var analyticsMask = new TelreRexMask(this.Channels.Select(c => c.AnalyticsPlayMode != AnalyticsPlayMode.None).ToArray());
            var analyticsWithVideoMask = new TelreRexMask(this.Channels.Select(c => c.AnalyticsPlayMode == AnalyticsPlayMode.MessagesWithFrames).ToArray());
            // PlayDirection is always Stop and SkipFrames is always zero here, whatever Direction
            // holds. GetDirection maps Direction separately.
            return new StorageFilter
            {
                PlayDirection = PlayDirection.Stop,
                CameraMask = cameraMask,
                AlarmMask = alarmMask,
                MiscMask = this.MiscMask,
                AudioMask = audioMask,
                SkipFrames = 0,
                SkipSeconds = (uint)(this.SkipSecondsCount),
                MotionMask = motionMask,
                AnalyticsMask = analyticsMask,
                AnalyticsWithVideoMask = analyticsWithVideoMask,
                TimePosition = (uint)TimeConverter.TimeToTimeIndex(this.Position),
            };
        }

        /// <summary>
        /// Log maps to the Log bit. UserActions adds MotherboardAudio2 and ComPortDevices only when
        /// the server version supports user actions, and is dropped otherwise. Analytics is set
        /// when any channel uses MessagesWithFrames.
        /// </summary>
        MiscMask MiscMask
        {
            get
            {
                bool analyticsWithVideo = this.Channels.Any(c => c.AnalyticsPlayMode == AnalyticsPlayMode.MessagesWithFrames);
                MiscMask mask = MiscMask.None;

                // messageMask
                if (Log) mask |= MiscMask.Log;
                if (UserActions)
                {
                    if (TelreRexServerFeatures.IsUserActionSupported(Subscription.Archive.Server.Version))
                    {
                        mask |= MiscMask.MotherboardAudio2 | MiscMask.ComPortDevices;
                    }
                }
                if(analyticsWithVideo)
                {
                    mask |= MiscMask.Analytics;
                }

                return mask;
            }
        }

        /// <summary>
        /// Stop maps to Stop and Backward maps to BackwardContinuous. Every other value falls to
        /// ForwardContinuous.
        /// </summary>
        internal PlayDirection GetDirection()
        {
            switch (this.Direction)
            {
                case ArchivePlayDirection.Stop:
                    return PlayDirection.Stop;
                case ArchivePlayDirection.Backward:
                    return PlayDirection.BackwardContinuous;
                default:
                    return PlayDirection.ForwardContinuous;
            }
        }

        /// <summary>
        /// Builds two arrays with one millisecond value per channel, in channel order.
        /// </summary>
        internal StorageFilter2 CreateChannelsTimeGapsFilter()
        {
            var timeGaps = this.Channels.Select(c => ToMilliseconds(c.TimeGapForExport)).ToArray();
            var alarmTimeGaps = this.Channels.Select(c => ToMilliseconds(c.AlarmTimeGapForExport)).ToArray();
            return new StorageFilter2(timeGaps, alarmTimeGaps);
        }

        internal static uint ToMilliseconds(TimeSpan timeGap)
        {
            // The cast drops fractions: 2.5 seconds gives 2500, and 0.7 ms gives 0.
            return (uint)timeGap.TotalMilliseconds;
        }

        /// <summary>
        /// Takes one of three shapes: key frames only on all channels (false, null), all frames on
        /// all channels (true, null), or all frames for one channel (false, channel id).
        /// </summary>
        [DebuggerDisplay("all={AllChannels}; specific={FullStreamChannel}")]
        public struct StreamSpeed :
            IEquatable<StreamSpeed>
        {
            public static StreamSpeed AllChannelsOnlyKeyFrames { get; } = new StreamSpeed(allChannels:false);
            public static StreamSpeed AllChannelsAllFrames { get; } = new StreamSpeed(allChannels:true);
            private readonly bool allChannels;
            private readonly int? fullStreamChannel;

            public readonly bool AllChannels => this.allChannels;
            public readonly int? FullStreamChannel => this.fullStreamChannel;

            private StreamSpeed(bool allChannels)
            {
                this.allChannels = allChannels;
                this.fullStreamChannel = null;
            }

            private StreamSpeed(int fullStreamChannel)
            {
                this.allChannels = false;
                this.fullStreamChannel = fullStreamChannel;
            }

            public static StreamSpeed AllFramesForChannel(int channelID)
            {
                return new StreamSpeed(channelID);
            }

            public bool Equals(StreamSpeed other)
            {
                return this.AllChannels == other.AllChannels && Nullable.Equals(this.FullStreamChannel, other.FullStreamChannel);
            }

            public override bool Equals(object? obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                return obj is StreamSpeed && Equals((StreamSpeed) obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // A null FullStreamChannel hashes to 0, so the two all-channel values differ
                    // only through the AllChannels term.
                    return (this.AllChannels.GetHashCode()*397) ^ this.FullStreamChannel.GetHashCode();
                }
            }
        }
    }
}
