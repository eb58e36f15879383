/*
 * Adapts an asynchronous delegate into a start-position strategy and ignores both the records
 * source and the token.
 */
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Client.Models;

public class PositionStrategyWrapper(Func<Task<DateTime>> setInitialPositionAsync) : IPlayerInitialPositionStrategy
{
    private readonly Func<Task<DateTime>> _setInitialPositionAsync = setInitialPositionAsync;

    public Task<DateTime> GetInitialPositionAsync(IRecordsSource recordsSource, CancellationToken cancellationToken)
    {
        return _setInitialPositionAsync();
    }
}
