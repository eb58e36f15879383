// Stand-in for ToastNotifications (not served here): decides when toasts appear and disappear.
using System;
using ToastNotifications.Core;

namespace ToastNotifications.Lifetime;

public interface INotificationsLifetimeSupervisor : IDisposable
{
    event EventHandler<ShowNotificationEventArgs> ShowNotificationRequested;

    event EventHandler<CloseNotificationEventArgs> CloseNotificationRequested;

    void PushNotification(INotification notification);

    void CloseNotification(INotification notification);

    void ClearMessages(IClearStrategy clearStrategy);
}
