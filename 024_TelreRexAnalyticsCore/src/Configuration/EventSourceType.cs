/*
 * Names the event source kind (none, camera or video server), each with a fixed numeric value.
 */
namespace TelreRex.Analytics.Core.Configuration;

public enum EventSourceType
{
    None = 0,
    Camera = 1,
    VideoServer = 2
}
