// Stand-in for ToastNotifications (not served here): where the toasts' window stands.
using System.Windows;

namespace ToastNotifications.Position;

public interface IPositionProvider
{
    /// <summary>
    /// The top-left point, in screen units, of a toasts' window of the given size.
    /// </summary>
    Point GetPosition(double width, double height);

    /// <summary>
    /// True when new toasts are added at the bottom of the stack.
    /// </summary>
    bool StacksDownward { get; }
}
