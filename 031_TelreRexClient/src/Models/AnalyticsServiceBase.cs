using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// Finds one analytics service (TBuilder) of the connected servers, and the servers that run its
/// module (TModule) on some channel.
/// </summary>
public abstract class AnalyticsServiceBase<TBuilder, TModule>
    where TBuilder : class
    where TModule : AnalyticsModule
{
    /// <summary>
    /// The server's service, or null when it has none.
    /// </summary>
    protected abstract TBuilder BuilderSelector(IServer server);

    /// <summary>
    /// Null for a null marker or an unknown server.
    /// </summary>
    protected TBuilder TryGetBuilder(Marker serverMarker, IServerProvider serverProvider)
    {
        if (serverMarker == null)
        {
            return null;
        }

        var server = serverProvider.FindServer(serverMarker);
        return server == null ? null : BuilderSelector(server);
    }

    /// <summary>
    /// The services of servers that have one, run the module on a channel and pass the filter; each
    /// service once.
    /// </summary>
    protected IEnumerable<TBuilder> GetActiveRecognizersInternal(IServerProvider serverProvider, Func<IServer, bool> filter)
    {
        return serverProvider.Servers
            .Where(server => BuilderSelector(server) != null)
            .Where(server => server.Channels.Any(IsModuleAnalyzer))
            .Where(filter)
            .Select(BuilderSelector)
            .Distinct()
            .ToArray();
    }

    /// <summary>
    /// True when one of the server's analysers with the module is one of the channels or analyses
    /// one of them.
    /// </summary>
    protected static bool HasMatchingChannel(IServer server, IEnumerable<IServerChannel> channels)
    {
        var analyzers = server.Channels.Where(IsModuleAnalyzer).ToArray();
        return channels.Any(channel => analyzers.Any(analyzer =>
            ReferenceEquals(analyzer, channel)
            || ((IAnalyzer)analyzer).ExternalSource is { } source && source == channel.Marker));
    }

    private static bool IsModuleAnalyzer(IServerChannel channel)
        => channel is IAnalyzer analyzer && analyzer.Modules.OfType<TModule>().Any();
}
