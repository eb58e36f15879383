// Stand-in for ToastNotifications (not served here): how the toasts' window is shown.
namespace ToastNotifications.Core;

public class DisplayOptions
{
    public bool TopMost { get; set; } = true;

    /// <summary>
    /// The width of each toast.
    /// </summary>
    public double Width { get; set; } = 250;
}
