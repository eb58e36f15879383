/*
 * Picks the next archive channel from subscriptions that have a frame, gathered by the shared base
 * helper within the timeout. The two selectors differ only in the key passed to BestBy.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

internal class ForwardNextChannelSelector : NextChannelSelector
{
    public override async Task<ArchiveProcessing?> GetNextAsync(
        IReadOnlyList<ArchiveProcessing> channels,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        var subWithFrame = await GetSubsWithFrameAsync(channels, timeout, cancellationToken).ConfigureAwait(false);

        // MinTimestamp is the selection key here; MaxTimestamp is the only change in the backward
        // selector.
        return BestBy(subWithFrame, MinTimestamp);
    }
}

internal class BackwardNextChannelSelector : NextChannelSelector
{
    public override async Task<ArchiveProcessing?> GetNextAsync(
        IReadOnlyList<ArchiveProcessing> channels,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        var subWithFrame = await GetSubsWithFrameAsync(channels, timeout, cancellationToken).ConfigureAwait(false);

        return BestBy(subWithFrame, MaxTimestamp);
    }
}
