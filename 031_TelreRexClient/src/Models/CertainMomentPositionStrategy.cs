/*
 * Supplies the player's starting position by calling a delegate given at construction, without
 * using the records source or the cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public class CertainMomentPositionStrategy(Func<DateTime> getInitialPosition) : IPlayerInitialPositionStrategy
{
    private readonly Func<DateTime> _getInitialPosition = getInitialPosition;

    public Task<DateTime> GetInitialPositionAsync(IRecordsSource recordsSource, CancellationToken cancellationToken)
    {
        return Task.FromResult(_getInitialPosition());
    }
}
