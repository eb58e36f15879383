namespace TelreRex.Client.SDK;

/// <summary>
/// A user took a snapshot of a channel (by its number on the server).
/// </summary>
public class SnapshotTakenLogMessage : UserActionLogMessage
{
    public int Channel { get; set; }

    public DateTime SnapshootTime { get; set; }
}
