using TelreRex.Client.SDK;

namespace TelreRex.EventFeed.ViewModels;

public static class AutoEventsAssist
{
    /// <summary>
    /// Two round trips: first find the matching IDs, then fetch the full events for those IDs.
    /// </summary>
    public static async Task<IReadOnlyList<CarAlarmEvent>> GetAlarmEventsAsync(this ICarRecognition carRecognition, FindCarAlarmEventsRequest request, CancellationToken cancellationToken)
    {
        var result1 = await carRecognition.FindAlarmEventsAsync(request, cancellationToken);
        var r2 = new GetCarAlarmEventsRequest(result1.Ids);
        // The same token cancels both calls.
        var result2 = await carRecognition.GetAlarmEventsAsync(r2, cancellationToken);

        return result2.Appearances;
    }
}
