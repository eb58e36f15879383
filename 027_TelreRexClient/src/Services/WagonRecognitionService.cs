using TelreRex.Client.SDK;

namespace TelreRex.Client.Services;

/// <summary>
/// The wagon-number recognition of the servers that have it and run an analyzer with the wagon
/// recognition module (as the car recognition service does for plates).
/// </summary>
public sealed class WagonRecognitionService : IWagonRecognitionService
{
    public WagonRecognitionService(IServerProvider serverProvider)
    {
        ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
    }

    private IServerProvider ServerProvider { get; }

    public IWagonRecognition? TryWagonRecognition(Marker serverMarker)
    {
        return serverMarker == null ? null : ServerProvider.FindServer(serverMarker)?.Analytics?.WagonRecognition;
    }

    public IEnumerable<IWagonRecognition> GetAllActiveRecognizers() => GetActiveRecognizers(_ => true);

    public IEnumerable<IWagonRecognition> GetActiveRecognizers(IEnumerable<IServerChannel> channels)
    {
        return GetActiveRecognizers(server => server.Channels.OfType<IAnalyzer>()
            .Any(analyzer => channels.Any(c => c != null && c.Marker == analyzer.ExternalSource)));
    }

    private IEnumerable<IWagonRecognition> GetActiveRecognizers(Func<IServer, bool> filter)
    {
        return ServerProvider.Servers
            .Where(x => x.Analytics?.WagonRecognition != null)
            .Where(x => x.Channels.OfType<IAnalyzer>().Any(a => a.Modules.OfType<WagonRecognitionModule>().Any()))
            .Where(filter)
            .Select(x => x.Analytics.WagonRecognition)
            .Distinct();
    }
}
