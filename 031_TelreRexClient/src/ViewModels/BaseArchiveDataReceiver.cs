/*
 * Combines the events from every active archive into one ordered async stream. Subclasses decide
 * which archives are active, with their channels, and create a receiver for each one. For each
 * archive, the base class builds a LogQuery from the settings' start and end times and that
 * archive's channels. It then hands every receiver stream to SortAsyncLinq.GetSortedStreamAsync
 * with an ascending timestamp comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.ViewModels;

public abstract class BaseArchiveDataReceiver<TArchiveData> : IArchiveEventsStream<TArchiveData>
    where TArchiveData : IServerEvent
{
    #region Methods

    public IAsyncEnumerable<TArchiveData> GetEventsAsync(
        IEventsSearchInputDataProvider settings,
        IArchiveEventsReceiverReporter reporter,
        CancellationToken cancellationToken)
    {
        // The method is not an async iterator, so the null check and the cancellation check run
        // when it is called rather than when enumeration starts.
        if (settings is null) throw new ArgumentNullException(nameof(settings));

        cancellationToken.ThrowIfCancellationRequested();

        // ToArray runs CreateReceiver and BuildQuery once per archive right away. The second
        // Select is lazy, so each receiver's GetEventsAsync is called only when the sorted stream
        // enumerates the requests, and again on every enumeration.
        var requests = GetActiveArchives(settings)
            .Select(
                (archiveBundle) => (
                    Receiver: CreateReceiver(archiveBundle.Archive),
                    Query: BuildQuery(settings, archiveBundle)))
            .ToArray()
            .Select((x) => x.Receiver.GetEventsAsync(x.Query, reporter, cancellationToken));

        return SortAsyncLinq.GetSortedStreamAsync(
            streams: requests,
            comparison: (a, b) => a.Timestamp.CompareTo(b.Timestamp),
            cancellationToken: cancellationToken);
    }

    protected abstract IArchiveEventsReceiver<TArchiveData> CreateReceiver(IServerArchive archive);

    protected abstract IReadOnlyCollection<ArchiveBundle> GetActiveArchives(IEventsSearchInputDataProvider inputDataProvider);

    private static LogQuery BuildQuery(
        IEventsSearchInputDataProvider inputDataProvider,
        ArchiveBundle archiveBundle) => new(inputDataProvider.StartTime, inputDataProvider.EndTime,
        archiveBundle.Channels);

    /// <summary>
    /// Groups an archive with its server marker and the channels to query. The constructor rejects
    /// null for all three values.
    /// </summary>
    protected sealed class ArchiveBundle
    {
        public IServerArchive Archive { get; }
        public IReadOnlyList<Marker> Channels { get; }
        public Marker ServerMarker { get; }

        public ArchiveBundle(
            IServerArchive archive,
            Marker serverMarker,
            IReadOnlyList<Marker> channels)
        {
            Archive = archive ?? throw new ArgumentNullException(nameof(archive));
            ServerMarker = serverMarker ?? throw new ArgumentNullException(nameof(serverMarker));
            Channels = channels ?? throw new ArgumentNullException(nameof(channels));
        }
    }

    #endregion
}
