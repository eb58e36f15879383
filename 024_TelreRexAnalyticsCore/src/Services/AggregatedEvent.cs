/*
 * Immutable record pairing an analytics event with the path of its snapshot.
 */
namespace TelreRex.Analytics.Core.Services
{
    public record AggregatedEvent(AnalyticsEvent Event, string SnapshotPath);
}
