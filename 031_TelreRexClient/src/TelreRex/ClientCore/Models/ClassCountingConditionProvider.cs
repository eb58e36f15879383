using TelreRex.Client.SDK;

namespace TelreRex.ClientCore.Models;

public class ClassCountingConditionProvider : ConditionProvider<ClassCountingCondition>, IClassCountingConditionProvider
{
    public ClassCountingConditionProvider(IServerProvider serverProvider, Catel.Services.IDispatcherService dispatcherService) : base(serverProvider, dispatcherService)
    {
    }

    protected override async Task<IReadOnlyList<ClassCountingCondition>> GetConditionsAsync(IServer server)
    {
        // Servers without analytics or without class-counting conditions contribute none.
        if (server.Analytics?.ServerConditions == null) return [];

        var response = await server.Analytics.ServerConditions.GetConditionsAsync(true, CancellationToken.None);
        return response?.Conditions ?? [];
    }
}
