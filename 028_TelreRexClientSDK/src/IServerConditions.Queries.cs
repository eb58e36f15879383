/*
 * Query half of a partial server-conditions interface. It fetches all conditions, optionally
 * including deleted ones, or a single condition by id. It reads alarm events, finds alarm events
 * as a list of strings, and streams notify events.
 */
using TelreRex.Client.SDK.Reports;

namespace TelreRex.Client.SDK;

public partial interface IServerConditions {
    Task<ServerConditionsResponse> GetConditionsAsync(bool withDeleted, CancellationToken cancellationToken);
    Task<ClassCountingCondition> GetConditionAsync(string id, CancellationToken cancellationToken);
    /// <summary>
    /// Filter-request overload that yields events one at a time; the GetEventsRequest overload
    /// below returns a completed list instead.
    /// </summary>
    IAsyncEnumerable<AnalyticsEvent> GetAlarmEventsAsync(ClassCountingEventsFilterRequest request, CancellationToken cancellationToken);
    Task<IReadOnlyList<AnalyticsEvent>> GetAlarmEventsAsync(GetEventsRequest request, CancellationToken cancellationToken);
    Task<IReadOnlyList<string>> FindAlarmEventsAsync(ClassCountingEventsFilterRequest request, CancellationToken cancellationToken);

    IAsyncEnumerable<AnalyticsEvent> GetNotifyEventsConditionAsync(GetEventsRequest request, CancellationToken cancellationToken);
}
