namespace TelreRex.Client.SDK;

[Flags]
public enum RealtimeFilterServerMode : byte {
    None = 0,
    Log = 1,
    UserAction = 2,
    UserMessage = 4,
    // The analytics data that the live view asked for with the log (whole frames, boxes, crops).
    Full = 8,
    BoundingBox = 16,
    Crop = 32
}
