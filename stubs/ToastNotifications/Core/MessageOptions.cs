// Stand-in for ToastNotifications.Messages (not served here): how a toast behaves.
namespace ToastNotifications.Core;

public class MessageOptions
{
    /// <summary>
    /// Whether the toast's view shows a close button.
    /// </summary>
    public bool ShowCloseButton { get; set; } = true;

    /// <summary>
    /// The mouse over the toast stops its lifetime.
    /// </summary>
    public bool FreezeOnMouseEnter { get; set; } = true;

    /// <summary>
    /// The mouse leaving a frozen toast starts its lifetime again.
    /// </summary>
    public bool UnfreezeOnMouseLeave { get; set; }
}
