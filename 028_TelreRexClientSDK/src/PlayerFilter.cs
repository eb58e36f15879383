namespace TelreRex.Client.SDK;

[Flags]
public enum PlayerFilter {
    None = 0,
    Video = 1,
    VideoAlarmOnly = 2,
    Audio = 4,
    AnalyticsText = 8,
    AnalyticsVideo = 16
}
