using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// Receiver that gets channel analytics events using their archives.
    /// If several channels are watched from the same server, the archive on this server
    /// is requested only once and the results are filtered for these channels only.
    /// </summary>
    public sealed class AnalyticEventsReceiver : BaseArchiveDataReceiver<AnalyticsEvent>
    {
        protected override IReadOnlyCollection<ArchiveBundle> GetActiveArchives(IEventsSearchInputDataProvider settings)
        {
            // Holds the watched channels themselves, not servers; entries with no channel are
            // dropped first.
            var servers = settings.Channels.Where(c => c.Channel is not null).Select(c => c.Channel).ToList();
            
            // Channels are grouped by server so that each archive is queried once, and servers
            // with no archive are skipped.
            var serversPerChannelNeedingArchives = servers.GroupBy(c => c.Server).Where(a => a.Key?.Archive is not null).Distinct();

            var archiveBundles = new List<ArchiveBundle>();

            foreach (var g in serversPerChannelNeedingArchives)
            {
                var server = g.Key;
                // We do not analyze channels twice
                var archive = server.Archive!;
                // Only channels of this server that are also in the watch list are kept; for
                // example, a server with four channels of which two are watched yields a bundle
                // with those two markers.
                var markers = server.Channels.Select(s => s.Marker).Intersect(servers.Select(c => c.Marker)).ToList();
                var archiveBundle = new ArchiveBundle(archive, server.Marker, markers);
                archiveBundles.Add(archiveBundle);
            }

            return archiveBundles;
        }
        
        protected override IArchiveEventsReceiver<AnalyticsEvent> CreateReceiver(IServerArchive archive)
        {
            return archive.CreateAnalyticsEventsReceiver();
        }
    }
}
