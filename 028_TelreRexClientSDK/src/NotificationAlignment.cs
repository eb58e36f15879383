/*
 * Byte enum of screen placements: three bottom positions, two top corners, then None.
 */
namespace TelreRex.Client.SDK;

public enum NotificationAlignment : byte {
    BottomRight,
    BottomLeft,
    BottomCenter,
    TopRight,
    TopLeft,
    None
}
