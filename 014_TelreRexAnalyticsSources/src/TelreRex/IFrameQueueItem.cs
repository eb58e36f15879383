/*
 * Contract for a queued frame item exposing its key-frame flag and its timestamp.
 */
namespace TelreRex.Analytics.Sources.TelreRex;

public interface IFrameQueueItem
{
    bool IsKeyFrame { get; }
    DateTime Timestamp { get; }
}
