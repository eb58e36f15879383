/*
 * Supplies archive event streams for searches of server system logs and turns their raw log
 * messages into display data. LogEventsReceiver plugs into the base archive receiver by choosing
 * which servers to search and which receiver each archive creates. SystemEventsReceiver wraps a
 * LogMessage stream and runs each message through the EventFormatter.
 */
namespace TelreRex.Client.ViewModels;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

public sealed class LogEventsReceiver : BaseArchiveDataReceiver<LogMessage>
{
    protected override IReadOnlyCollection<ArchiveBundle> GetActiveArchives(IEventsSearchInputDataProvider settings)
    {
        var serversList = settings.Servers;

        var list = new List<ArchiveBundle>();
#pragma warning disable S3267
        foreach (var serverForSearch in serversList)
        {
            // A server is searched only if it is checked, connected and reports a nonzero disk
            // count. If no server passes all three tests, an empty list is returned.
            if (serverForSearch.IsChecked && serverForSearch.IsConnected && serverForSearch.Server.DisksAmount != 0)
            {
                var sv = serverForSearch; // local copy for lambda
                var archive = sv.Server.Archive;
                var markers = sv.Server.Channels.Select(c => c.Marker).ToList();
                // Each bundle pairs the server's archive and marker with the markers of all of its
                // channels.
                var bundle = new ArchiveBundle(archive, sv.Marker, markers);
                list.Add(bundle);
            }
        }
#pragma warning restore S3267
        return list;
    }
    protected override IArchiveEventsReceiver<LogMessage> CreateReceiver(IServerArchive archive)
    {
        return archive.CreateSystemEventsReceiver();
    }
}

public sealed class SystemEventsReceiver : IArchiveEventsStream<LogMessageData>
{
    public SystemEventsReceiver(IArchiveEventsStream<LogMessage> receiver, EventFormatter formatter)
    {
        Receiver = receiver ?? throw new ArgumentNullException(nameof(receiver));
        Formatter = formatter ?? throw new ArgumentNullException(nameof(formatter));
    }
    private IArchiveEventsStream<LogMessage> Receiver { get; }
    private EventFormatter Formatter { get; }

    public IAsyncEnumerable<LogMessageData> GetEventsAsync(IEventsSearchInputDataProvider settings, IArchiveEventsReceiverReporter reporter, CancellationToken cancellationToken)
    {
        // The pipeline is lazy, so nothing is read from the source until the caller enumerates the
        // result.
        var src = Receiver.GetEventsAsync(settings, reporter, cancellationToken);
        return src.Select(
            ev =>
            {
                // If Map throws, the message becomes null and the Where below drops it, just as it
                // drops a null returned by Map. One bad event is skipped instead of ending the
                // stream.
                try
                {
                    return Formatter.Map(ev, false);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        ).Where(x => x != null)!;
    }
}
