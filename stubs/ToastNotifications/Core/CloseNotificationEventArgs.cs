// Stand-in for ToastNotifications (not served here): a toast that is to disappear.
using System;

namespace ToastNotifications.Core;

public class CloseNotificationEventArgs : EventArgs
{
    public CloseNotificationEventArgs(INotification notification)
    {
        Notification = notification;
    }

    public INotification Notification { get; }
}
