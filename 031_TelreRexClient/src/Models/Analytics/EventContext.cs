/*
 * Chooses how a marker is resolved to a server channel and whether the result is acceptable, with
 * one shared instance for each case: realtime lookup accepts any result, even null, while the two
 * archive instances both use the archive lookup and differ only in whether a null channel passes
 * VerifyChannel.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models.Analytics
{
    public abstract class EventContext
    {
        public static EventContext Realtime { get; } = new RealtimeEventContext();
        public static EventContext ArchiveAllow { get; } = new ArchiveEventContext(true);
        public static EventContext ArchiveRestrict { get; } = new ArchiveEventContext(false);

        /// <summary>
        /// Implementations pass the marker straight to the matching lookup on the link service, so
        /// the result is whatever that service returns.
        /// </summary>
        public abstract IServerChannel FindChannel(Marker source, IAnalyticsLinkService analyticsLinkService);
        public abstract bool VerifyChannel(IServerChannel channel);
    }

    public class RealtimeEventContext : EventContext
    {
        public override IServerChannel FindChannel(Marker source, IAnalyticsLinkService analyticsLinkService)
        {
            return analyticsLinkService.FindMatchingChannelRealtime(source);
        }

        public override bool VerifyChannel(IServerChannel channel)
        {
            return true;
        }
    }

    public class ArchiveEventContext : EventContext
    {
        private bool AllowNullChannel { get; }

        public ArchiveEventContext(bool allowNullChannel)
        {
            AllowNullChannel = allowNullChannel;
        }

        public override IServerChannel FindChannel(Marker source, IAnalyticsLinkService analyticsLinkService)
        {
            return analyticsLinkService.FindMatchingChannelArchive(source);
        }

        public override bool VerifyChannel(IServerChannel channel)
        {
            // With allowNullChannel false, a missing channel fails verification; with true, every
            // result passes, just as in realtime.
            return AllowNullChannel || channel != null;
        }
    }
}
