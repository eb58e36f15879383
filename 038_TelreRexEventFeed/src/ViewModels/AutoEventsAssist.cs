/*
 * Loads car alarm events in two round trips: a search call returns the matching ids, then a second
 * call fetches the full events for them.
 */
using TelreRex.Client.SDK;

namespace TelreRex.EventFeed.ViewModels;

public static class AutoEventsAssist
{
    public static async Task<IReadOnlyList<CarAlarmEvent>> GetAlarmEventsAsync(this ICarRecognition carRecognition, FindCarAlarmEventsRequest request, CancellationToken cancellationToken)
    {
        var idsResponse = await carRecognition.FindAlarmEventsAsync(request, cancellationToken);
        // Only the ids from the first response are carried into the second request.
        var eventsRequest = new GetCarAlarmEventsRequest(idsResponse.Ids);
        var eventsResponse = await carRecognition.GetAlarmEventsAsync(eventsRequest, cancellationToken);

        return eventsResponse.Appearances;
    }
}
