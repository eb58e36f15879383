namespace TelreRex.Client.SDK;

/// <summary>
/// What the analytics made of one frame of a channel: its events and the objects it tracks; a frame
/// not yet processed (WasProcessed false) carries neither.
/// </summary>
public class FrameResponseObject
{
    public int ChannelID { get; set; }

    public bool WasProcessed { get; set; }

    public DateTime Timestamp { get; set; }

    public IReadOnlyList<AnalyticsEvent> Events { get; set; } = [];

    public IReadOnlyList<AnalyticsObject> Objects { get; set; } = [];
}
