using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public sealed class CarRecognitionService : ICarRecognitionService
{
    public CarRecognitionService(IServerProvider serverProvider)
    {
        ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
    }

    private IServerProvider ServerProvider { get; }

    /// <summary>
    /// Returns null when the marker is null, the server is not found, or the server has no
    /// analytics or car recognition.
    /// </summary>
    public ICarRecognition TryCarRecognition(Marker serverMarker)
    {
        if (serverMarker == null)
            return null;

        return ServerProvider.FindServer(serverMarker)?.Analytics?.CarRecognition;
    }

    public IEnumerable<ICarRecognition> GetAllActiveRecognizers()
    {
        return GetActiveRecognizers(_ => true);
    }

    public IEnumerable<ICarRecognition> GetActiveRecognizers(IEnumerable<IServerChannel> channels)
    {
        // Null entries are dropped. The channel sequence is read again for every server tested, so
        // it should be safe to enumerate more than once.
        return GetActiveRecognizers(x => HasMatchingChannel(x, channels.Where(c => c != null)));
    }

    private static bool HasMatchingChannel(IServer server, IEnumerable<IServerChannel> channels)
    {
        // A server matches when one of its analyzers takes its source from one of the given
        // channels, compared by marker.
        return server.Channels.OfType<IAnalyzer>().Any(sc => channels.Any(c => c.Marker == sc.ExternalSource));
    }

    private IEnumerable<ICarRecognition> GetActiveRecognizers(Func<IServer, bool> filter)
    {
        // Only servers that have car recognition and at least one licence-plate analyzer count.
        // Distinct removes the same instance shared by several servers. The query is lazy and runs
        // again each time it is enumerated.
        return ServerProvider.Servers
                   .Where(x => x.Analytics?.CarRecognition != null)
                   .Where(x => x.Channels.Any(IsCarRecognitionAnalyzer))
                   .Where(filter)
                   .Select(x => x.Analytics?.CarRecognition)
                   .Distinct()
            ;
    }

    private static bool IsCarRecognitionAnalyzer(IServerChannel channel)
    {
        if (!(channel is IAnalyzer analyzer))
            return false;

        bool hasAlpr = analyzer.Modules.OfType<LicensePlateRecognitionModule>().Any();
        bool hasArs = analyzer.Modules.OfType<NeuroLicensePlateRecognitionModule>().Any();

        return hasAlpr || hasArs;
    }
}
