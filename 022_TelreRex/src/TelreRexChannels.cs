/*
 * Holds a server's channel counts and exposes the video input channels as a read-only list. Count
 * properties are set through SetProperty. When a count change is reported, OnPropertyChanged
 * builds a new channel or video device array from the current counts. Statistics and PTZ presets
 * arriving for a channel number are routed to the matching element of the current array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex
{
    public class TelreRexChannels : NotifyObject, IReadOnlyList<TelreRexChannel>
    {
        internal TelreRexChannels([NotNull] TelreRexServer server)
        {
            Server = server ?? throw new ArgumentNullException(nameof(server));
        }

        [NotNull]
        public TelreRexServer Server { get; }

        public int Count => VideoInputs.Length;

        public TelreRexChannel this[int index] => VideoInputs[index];

        public IEnumerator<TelreRexChannel> GetEnumerator()
        {
            return ((IEnumerable<TelreRexChannel>)VideoInputs).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return VideoInputs.GetEnumerator();
        }

        /// <summary>
        /// The base call comes first, so listeners see the count change before the array is
        /// swapped. Each rebuild creates fresh TelreRexChannel objects with index i. Channels from
        /// the previous array, and anything stored on them, are no longer reachable through this
        /// list.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // A change to VideoInputsCount, IPChannelsCount or AnalogChannelCount rebuilds the
            // channel array.
            if (propertyName == nameof(VideoInputsCount) || propertyName == nameof(IPChannelsCount)
                || propertyName == nameof(AnalogChannelCount))
            {
                // The length comes from CalcVideoInputsCount, so it reflects all three counts read
                // at this moment, not only the one that changed.
                var newValue = new TelreRexChannel[CalcVideoInputsCount()];
                for (int i = 0; i < newValue.Length; i++)
                {
                    newValue[i] = new TelreRexChannel(i, Server);
                }
                VideoInputs = newValue;
            }
            else if (propertyName == nameof(VideoDevicesCount))
            {
                // The property is read once into a local, so the array length and the loop bound
                // use the same value.
                var newVideoDevices = VideoDevicesCount;
                var newValue = new VideoDeviceProperties[newVideoDevices];
                for (int i = 0; i < newVideoDevices; i++)
                {
                    newValue[i] = new VideoDeviceProperties();
                }
                VideoDevices = newValue;
            }
        }

        /// <summary>
        /// When TelreRexServerFeatures reports conversion support for Server.Version, analog
        /// channels plus IP channels are counted. Otherwise inputs plus IP channels are counted.
        /// Either sum is capped at VideoInputsCount. Example: inputs 16, analog 8, IP 4 gives
        /// min(16, 12) = 12 with conversion and min(16, 20) = 16 without.
        /// </summary>
        private int CalcVideoInputsCount()
        {
            var videoInputs = TelreRexServerFeatures.AnalogChannelToIPConversion(Server.Version)
                ? AnalogChannelCount
                : VideoInputsCount;
            return Math.Min(VideoInputsCount, videoInputs + IPChannelsCount);
        }

        private int _videoInputsCount;
        private int _ipChannelsCount;
        private int _realtimeMonitorOut;
        private int _archiveMonitorOut;
        private int _analogChannelCount;
        private int _videoDevicesCount;
        /// <summary>
        /// Starts as an empty array rather than null, so VideoDevices is never null before the
        /// device count arrives.
        /// </summary>
        private VideoDeviceProperties[] _videoDevices = Array.Empty<VideoDeviceProperties>();

        [ServerSetting("device")]
        public VideoDeviceProperties[] VideoDevices
        {
            get => _videoDevices;
            private set => SetProperty(ref _videoDevices, value);
        }

        [ServerSetting("devices")]
        public int VideoDevicesCount
        {
            get => _videoDevicesCount;
            private set => SetProperty(ref _videoDevicesCount, value);
        }

        [ServerSetting("inputs")]
        public int VideoInputsCount
        {
            get => _videoInputsCount;
            private set => SetProperty(ref _videoInputsCount, value);
        }

        [ServerSetting("ipcams")]
        public int IPChannelsCount
        {
            get => _ipChannelsCount;
            private set => SetProperty(ref _ipChannelsCount, value);
        }

        [ServerSetting("out")]
        public int RealtimeMonitorOut
        {
            get => _realtimeMonitorOut;
            private set => SetProperty(ref _realtimeMonitorOut, value);
        }

        [ServerSetting("archout")]
        public int ArchiveMonitorOut
        {
            get => _archiveMonitorOut;
            private set => SetProperty(ref _archiveMonitorOut, value);
        }

        [ServerSetting("totalChannels")]
        public int AnalogChannelCount
        {
            get => _analogChannelCount;
            private set => SetProperty(ref _analogChannelCount, value);
        }

        /// <summary>
        /// This is private, so outside code reaches channels only through the indexer and the
        /// enumerator.
        /// </summary>
        [ServerSetting("input")]
        private TelreRexChannel[] VideoInputs { get; set; } = new TelreRexChannel[0];

        /// <summary>
        /// Channel IDs outside the current array are dropped silently. Before any count has arrived
        /// the array is empty, so every update is ignored.
        /// </summary>
        internal void UpdateStatistics(CameraStatistics stats)
        {
            var channelID = stats.ChannelID;
            if (channelID < 0 || channelID >= VideoInputs.Length) return;
            VideoInputs[channelID].UpdateStatistics(stats);
        }

        /// <summary>
        /// Uses the same bounds rule as UpdateStatistics, so presets for an unknown channel are
        /// discarded.
        /// </summary>
        internal void OnPresetsReceived(PTZPresets presets)
        {
            var channelID = presets.ChannelID;
            if (channelID < 0 || channelID >= VideoInputs.Length) return;
            VideoInputs[channelID].OnPresetsReceived(presets.Presets);
        }
    }
}
