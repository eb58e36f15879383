/*
 * Forwards a person-checkpoint event update to the checkpoint settings of the server found by
 * marker. If the server, its analytics or those settings are missing, it returns false without
 * making any call; otherwise the result is whatever the server's update returns.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;

namespace TelreRex.Client.Models;

public class PersonCheckpointEventsService : IPersonCheckpointEventsService
{
    public IServerProvider ServerProvider
    {
        get;
    }

    public PersonCheckpointEventsService(IServerProvider serverProvider)
    {
        ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
    }

    public async Task<bool> UpdateEvent(Marker serverMarker, UpdatePersonCheckpointEventRequest request, CancellationToken cancellationToken)
    {
        var server = ServerProvider.FindServer(serverMarker);
        var checkpointEvents = server?.Analytics?.PersonCheckpointSettings;
        if (checkpointEvents == null)
        {
            return await Task.FromResult(false);
        }

        return await checkpointEvents.UpdateEventAsync(request, cancellationToken);
    }
}
