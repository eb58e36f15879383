/*
 * Answers channel-group lookups by reading each requested group from the analytics HTTP service.
 * It copies each group's id, name and description into a client SDK ChannelsGroup. Authentication
 * parameters come from the AnalyticsServer, and each read uses a fixed timeout.
 */
using TelreRex.Client.SDK;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.AnalyticsServer.Reports;

public class ChannelGroupsBuilder : IChannelsGroups
{
    private AnalyticsServer Server { get; }
    private AnalyticServiceHttp HttpService { get; }

    /// <summary>
    /// Applied to every HTTP read through GetParameters.
    /// </summary>
    private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(20);

    public ChannelGroupsBuilder(AnalyticsServer server, AnalyticServiceHttp httpService)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
        HttpService = httpService ?? throw new ArgumentNullException(nameof(httpService));
    }

    /// <summary>
    /// Builds new parameters from the server on each call, so every read gets its own parameters
    /// carrying the 20-second timeout.
    /// </summary>
    RequestParameters GetParameters()
    {
        return AuthServerParameter.GetParameters(Server, RequestTimeout);
    }

    public async Task<ChannelGroupsResponse> GetGroupsAsync(
        GetChannelGroupRequest request,
        CancellationToken cancellationToken)
    {
        List<TelreRex.Client.SDK.ChannelsGroup> groups = new List<TelreRex.Client.SDK.ChannelsGroup>();
        // Ids are read one at a time, in order, so results keep the request order. Duplicate ids
        // give duplicate entries, and an empty id list gives an empty response. An exception from
        // any read ends the method, and groups already fetched are lost.
        foreach (string id in request.Ids)
        {
            var channelsGroup = await HttpService.ChannelsGroups.ReadAsync(id, GetParameters(), cancellationToken)
                                                 .ConfigureAwait(false);
            groups.Add(new TelreRex.Client.SDK.ChannelsGroup(
                           channelsGroup.Id,
                           channelsGroup.Name,
                           channelsGroup.Description));
        }
        return new ChannelGroupsResponse(groups);
    }
}
