/*
 * Describes a checkpoint sessions query. The constructor fixes the session status, and object
 * initializers set the time bounds and the channel list once.
 */
namespace TelreRex.Client.SDK.Reports;

public class GetPersonCheckpointSessionsEventsRequest
{
    public DateTime StartTime { get; init; }

    public DateTime EndTime { get; init; }

    public IReadOnlyList<Marker> Channels { get; init; }

    public SessionStatus Status { get; }

    public GetPersonCheckpointSessionsEventsRequest(SessionStatus status)
    {
        Status = status;
    }
}
