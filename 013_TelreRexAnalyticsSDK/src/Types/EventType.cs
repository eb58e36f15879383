/*
 * Event kinds declared without explicit values, so each number is its position: MotionDetected is
 * 0 and SmokeDetected is 18. Inserting a member renumbers every member after it.
 */
namespace TelreRex.Analytics.SDK.Types
{
    public enum EventType
    {
        MotionDetected,
        ObjectLeft,
        ObjectRemoved,
        LineCrossedIn,
        LineCrossedOut,
        IntrusionEntered,
        IntrusionExited,
        FaceDetected,
        Defocused,
        LightsOff,
        LightsOn,
        LossOfVideo,
        SceneChanged,
        CounterIn,
        CounterOut,
        HeatmapRealtime,
        HeatmapArchive,
        FireDetected,
        SmokeDetected,
    }
}
