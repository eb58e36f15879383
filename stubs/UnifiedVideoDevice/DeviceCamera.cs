// Stand-in for a camera of the unified video device: what the device knows of it, and what it has recorded.
namespace UnifiedVideoDevice;

public class DeviceCamera(int id, int channel, string title)
{
    public int Id { get; } = id;
    public int Channel { get; } = channel;
    public string Title { get; } = title;
    public bool SignalLost { get; set; }
    public bool HasPtz { get; set; }
    public bool IsRecording { get; set; }

    /// <summary>
    /// Recorded spans of the archive, in UTC; the device keeps one frame for each recorded second.
    /// </summary>
    public List<(DateTime From, DateTime To)> Recordings { get; } = new();

    public IEnumerable<DateTime> FramesBetween(DateTime from, DateTime to)
    {
        foreach (var (start, end) in Recordings)
        {
            for (DateTime second = start > from ? start : from; second < end && second < to; second = second.AddSeconds(1))
            {
                yield return second;
            }
        }
    }
}
