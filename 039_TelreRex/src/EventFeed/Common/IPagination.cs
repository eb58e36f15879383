/*
 * Contract for loading events in pages: a first batch, then each following batch.
 */
namespace TelreRex.EventFeed.Common;

public interface IPagination
{
    Task GetFirstEventsAsync(CancellationToken cancellationToken);

    Task GetNextEventsAsync(CancellationToken cancellationToken);
}
