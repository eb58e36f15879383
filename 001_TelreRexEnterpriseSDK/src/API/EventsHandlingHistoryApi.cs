using TelreRex.Enterprise.Domain.Shared.EventsHandling;
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.Enterprise.SDK.API;

/// <summary>
/// What operators did with an alarm event, in order.
/// </summary>
public class EventsHandlingHistoryApi : BaseApi
{
    internal EventsHandlingHistoryApi(HttpClientInternal httpClientInternal, Uri address)
        : base(httpClientInternal, address, "EventsHandlingHistory")
    {
    }

    public Task<WebRequiredResult<EventHistory>> GetEventHistoryAsync(HandlingEventId id, CancellationToken cancellationToken)
    {
        var uri = GetUri($"{id}");
        return _httpClientInternal.GetRequiredAsync<EventHistory>(uri, cancellationToken);
    }

    public record EventHistory(HandlingEventId Id, IReadOnlyList<HistoryActionBase> Actions);

    public record HistoryActionBase(
        EventsHandlingHub.HandlingEventKind Kind,
        DateTime TimeStamp,
        UsersApi.UserDescription? Operator,
        string? OperatorComment);
}
