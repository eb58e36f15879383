namespace TelreRex.Client;

/// <summary>
/// Which titles a video cell shows: RT flags for realtime video, AR flags for archive video.
/// </summary>
public interface ITitleOptions
{
    bool RTVisibleTime { get; set; }
    bool RTVisibleDate { get; set; }
    bool RTVisibleChannel { get; set; }
    bool ARVisibleDate { get; set; }
    bool ARVisibleChannel { get; set; }
    bool ARVisibleTime { get; set; }
}
