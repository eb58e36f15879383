// Stand-in for ToastNotifications (not served here): a toast that is to appear.
using System;

namespace ToastNotifications.Core;

public class ShowNotificationEventArgs : EventArgs
{
    public ShowNotificationEventArgs(INotification notification)
    {
        Notification = notification;
    }

    public INotification Notification { get; }
}
