// Stand-in for ToastNotifications (not served here): one toast.
namespace ToastNotifications.Core;

public interface INotification
{
    /// <summary>
    /// The element that shows the toast.
    /// </summary>
    NotificationDisplayPart DisplayPart { get; }

    /// <summary>
    /// False keeps the toast on screen through its lifetime and through clearing.
    /// </summary>
    bool CanClose { get; set; }

    /// <summary>
    /// True while the mouse holds the toast; its lifetime does not run then.
    /// </summary>
    bool IsFrozen { get; set; }

    MessageOptions Options { get; }

    /// <summary>
    /// Asks the lifetime supervisor that shows the toast to close it.
    /// </summary>
    void Close();
}
