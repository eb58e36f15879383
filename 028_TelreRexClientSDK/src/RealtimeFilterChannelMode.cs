/*
 * Bits over main and sub video key or delta frames, audio and events; for example,
 * MainVideoKeyFrames | Audio equals 65.
 */
namespace TelreRex.Client.SDK;

[Flags]
public enum RealtimeFilterChannelMode {
    None = 0,
    MainVideoKeyFrames = 1,
    MainVideoDeltaFrames = 2,
    MainVideoKeyFramesOnlyAfterVideoAnalyticsEvent = 4,
    SubVideoKeyFrames = 8,
    SubVideoDeltaFrames = 16,
    SubVideoKeyFramesOnlyAfterVideoAnalyticsEvent = 32,
    Audio = 64,
    Events = 128
}
