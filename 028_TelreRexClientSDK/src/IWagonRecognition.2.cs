/*
 * Wagon number recognition on a server. It gets events from the moment of the request onward, gets
 * events by a general events request, searches events and returns object appearance ids, and edits
 * a recognized number, returning the edited WagonNumberEvent.
 */
using TelreRex.Client.SDK.Reports;

namespace TelreRex.Client.SDK;

public interface IWagonRecognition {
    /// <summary>
    /// Получить события с момента запроса. Метод бесконечный
    /// </summary>
    Task<GetWagonEventsResponse> GetRecentEventsAsync(LastWagonNumberRecognitionRequest request, CancellationToken cancellationToken);

    Task<GetWagonEventsResponse> GetEventsAsync(GetEventsRequest request, CancellationToken cancellationToken);

    Task<ObjectAppearanceIdResponse> FindEventsAsync(FindWagonEventsRequest request, CancellationToken cancellationToken);
   

    Task<WagonNumberEvent> EditEventAsync(EditNumberRequest request, CancellationToken cancellationToken);
}
