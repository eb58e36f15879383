// Stand-in for ToastNotifications (not served here): the corner of the screen the toasts stack in.
namespace ToastNotifications.Position;

public enum Corner
{
    TopRight,
    TopLeft,
    BottomRight,
    BottomLeft,
    BottomCenter,
}
