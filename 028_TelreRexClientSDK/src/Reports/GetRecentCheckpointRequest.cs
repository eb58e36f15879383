/*
 * Names one channel and a time span for a recent checkpoint query.
 */
namespace TelreRex.Client.SDK.Reports;

public class GetRecentCheckpointRequest
{
    public DateTime StartTime { get; set; }

    public DateTime EndTime { get; set; }

    public Marker Channel { get; set; }
}
