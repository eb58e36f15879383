/*
 * Contract for a cancellable lookup of stored activity archive events for an interval report
 * request.
 */
namespace TelreRex.Analytics.Core
{
    public interface IActivityRepository
    {
        StorageResult<StoredActivityArchiveEvent> GetActivityEvents(IntervalReportRequest request, System.Threading.CancellationToken cancellationToken);
    }
}
