using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// Finds channel-group managers on connected servers. It mirrors CarRecognitionService, but does
/// not require any analyzer module.
/// </summary>
public sealed class ChannelGroupsService : IChannelGroupsService
{
    public ChannelGroupsService(IServerProvider serverProvider)
    {
        ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
    }

    private IServerProvider ServerProvider { get; }

    public IChannelsGroups TryGetManager(Marker serverMarker)
    {
        if (serverMarker == null)
            return null;

        return ServerProvider.FindServer(serverMarker)?.Analytics?.ChannelsGroups;
    }

    public IEnumerable<IChannelsGroups> GetAllActiveManagers()
    {
        return GetSelectedManagers(_ => true);
    }

    public IEnumerable<IChannelsGroups> GetActiveManagers(IEnumerable<IServerChannel> channels)
    {
        // Null channels are skipped. The channels sequence is enumerated again for every server.
        return GetSelectedManagers(x => HasMatchingChannel(x, channels.Where(c => c != null)));
    }

    private static bool HasMatchingChannel(IServer server, IEnumerable<IServerChannel> channels)
    {
        return server.Channels.OfType<IAnalyzer>().Any(sc => channels.Any(c => c.Marker == sc.ExternalSource));
    }

    private IEnumerable<IChannelsGroups> GetSelectedManagers(Func<IServer, bool> filter)
    {
        // Distinct collapses a manager shared by several servers. The result is lazy and runs
        // again on each enumeration.
        return ServerProvider.Servers
                   .Where(x => x.Analytics?.ChannelsGroups != null)
                   .Where(filter)
                   .Select(x => x.Analytics?.ChannelsGroups)
                   .Distinct()
            ;
    }
}
