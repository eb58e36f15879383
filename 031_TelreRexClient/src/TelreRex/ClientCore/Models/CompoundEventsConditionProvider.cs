/*
 * Supplies the gesture conditions from each server's compound-event analytics, so that the base
 * class can merge them into one shared condition list.
 */
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.ClientCore.Models;

public class CompoundEventsConditionProvider : ConditionProvider<GestureCondition>, ICompoundEventsConditionProvider
{
    public CompoundEventsConditionProvider(IServerProvider serverProvider, Catel.Services.IDispatcherService dispatcherService) : base(serverProvider, dispatcherService)
    {
    }

    protected override async Task<IReadOnlyList<GestureCondition>> GetConditionsAsync(IServer server)
    {
        // A server with no analytics or no compound events gives an empty list instead of failing.
        if (server.Analytics?.CompoundEvents == null) return [];

        return await server.Analytics.CompoundEvents.GetConditionsAsync(true, CancellationToken.None);
    }
}
