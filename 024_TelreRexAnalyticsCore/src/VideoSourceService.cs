/*
 * Tracks video sources by channel ID and links each channel to marker strings in the channel
 * marker service. Registering maps the channel ID string to the source's connection point, and the
 * connection point to its unique location, so resolving a channel's marker ends at the location.
 * Sources that can change location update the second link when it changes. Sources are held
 * weakly, so Find returns null once one has been collected.
 */
using System;
using System.Collections.Concurrent;

namespace TelreRex.Analytics.Core
{
    public class VideoSourceService : IVideoSourceService
    {
        private readonly ConcurrentDictionary<int, WeakReference<IVideoSource>> _sources = new ConcurrentDictionary<int, WeakReference<IVideoSource>>();

        private IChannelMarkerService ChannelMarkerService { get; }

        public VideoSourceService(IChannelMarkerService channelMarkerService)
        {
            ChannelMarkerService = channelMarkerService ?? throw new ArgumentNullException(nameof(channelMarkerService));
        }

        public void Register(int channelID, IVideoSource videoSource)
        {
            // A channel already registered keeps its first reference; the replacements and
            // subscription below still run again.
            _sources.AddOrUpdate(
                channelID,
                key => new WeakReference<IVideoSource>(videoSource),
                (id, src) => src);

            var channelKey = HotInt.ToString(channelID);
            // Example: channel 5 with no connection point uses "5" for both keys, so the first
            // replacement is rejected as a self-mapping and only "5" to the unique location is
            // added.
            var connectionPoint = videoSource.ConnectionPoint ?? channelKey;

            ChannelMarkerService.TryAddReplacement(
                channelKey,
                connectionPoint);

            ChannelMarkerService.TryAddReplacement(
                connectionPoint,
                videoSource.UniqueLocation ?? connectionPoint);
            if (videoSource is ICanChangeUniqueLocation canChange)
            {
                canChange.UniqueLocationChanged += OnUniqueLocationChanged;
            }
        }

        void OnUniqueLocationChanged(object sender, EventArgs e)
        {
            if (sender is IVideoSource videoSource)
            {
                ChannelMarkerService.TryAddReplacement(
                    videoSource.ConnectionPoint,
                    videoSource.UniqueLocation);
            }
        }

        public void Remove(int channelID)
        {
            var found = _sources.TryRemove(channelID, out var weakref);
            if (!found) return;
            if (!weakref.TryGetTarget(out var src)) return;
            if (src is ICanChangeUniqueLocation canChange)
            {
                canChange.UniqueLocationChanged -= OnUniqueLocationChanged;
            }
        }

        public IVideoSource Find(int channelID)
        {
            var found = _sources.TryGetValue(channelID, out var weakref);
            if (!found) return null;
            if (!weakref.TryGetTarget(out var src)) return null;
            return src;
        }
    }
}
