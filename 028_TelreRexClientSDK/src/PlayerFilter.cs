namespace TelreRex.Client.SDK;

[Flags]
public enum PlayerFilter {
    None = 0,
    Video = 1,
    VideoAlarmOnly = 2,
    Audio = 4,
    AnalyticsText = 8,
    AnalyticsVideo = 16,
    // The analytics metadata of the frames, which the client's log describes.
    Metadata = 32
}
