// Stand-in for ToastNotifications (not served here): the base of a toast's view.
using System.Windows.Controls;
using System.Windows.Input;

namespace ToastNotifications.Core;

public abstract class NotificationDisplayPart : UserControl
{
    public INotification Notification { get; private set; }

    /// <summary>
    /// Makes the toast the view's DataContext, and lets the mouse freeze and unfreeze it as its
    /// options say.
    /// </summary>
    public void Bind(INotification notification)
    {
        Notification = notification;
        DataContext = notification;
    }

    protected override void OnMouseEnter(MouseEventArgs e)
    {
        base.OnMouseEnter(e);
        if (Notification?.Options.FreezeOnMouseEnter == true)
            Notification.IsFrozen = true;
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
        base.OnMouseLeave(e);
        if (Notification?.Options.UnfreezeOnMouseLeave == true)
            Notification.IsFrozen = false;
    }
}
