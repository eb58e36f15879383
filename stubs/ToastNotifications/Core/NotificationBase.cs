// Stand-in for ToastNotifications (not served here): the base of a toast; a subclass gives the
// element that shows it.
namespace ToastNotifications.Core;

public abstract class NotificationBase : INotification
{
    protected NotificationBase(MessageOptions options)
    {
        Options = options ?? new MessageOptions();
    }

    public abstract NotificationDisplayPart DisplayPart { get; }

    public bool CanClose { get; set; } = true;

    public bool IsFrozen { get; set; }

    public MessageOptions Options { get; }

    /// <summary>
    /// Set by the lifetime supervisor that shows the toast.
    /// </summary>
    internal System.Action<INotification> CloseAction { get; set; }

    public void Close() => CloseAction?.Invoke(this);
}
