/*
 * Identifies a checkpoint event by session id and event id. It carries the absence reason, an
 * optional description and the last-change time to apply to that event.
 */
namespace TelreRex.Client.SDK.Reports;

public class UpdatePersonCheckpointEventRequest
{
    public UpdatePersonCheckpointEventRequest(string sessionId, string eventId)
    {
        SessionId = sessionId;
        EventId = eventId;
    }

    public string SessionId { get; }

    public string EventId { get; }

    public ReasonsAbsence ReasonsAbsence { get; init; }

    public string? Description { get; init; }

    public DateTime LastDateChange { get; init; }
}
