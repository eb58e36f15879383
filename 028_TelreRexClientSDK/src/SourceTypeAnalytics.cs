namespace TelreRex.Client.SDK;

/// <summary>
/// Chooses where analytics events come from; Both takes both sources.
/// </summary>
public enum SourceTypeAnalytics {
    Analytics,
    Camera,
    Both,
    // Callers that track only object types, or events for their own view, name their purpose.
    None,
    Manual,
    Record,
    // The event feeds' realtime events are the analytics servers' (039's EventFeed).
    RealtimeLive = Analytics,
    // The channel provider (031) reads the camera's own events as the archive's.
    Archive = Camera
}
