// Stand-in for ToastNotifications (not served here): which toasts a clearing closes.
using System.Collections.Generic;
using ToastNotifications.Core;

namespace ToastNotifications.Lifetime;

public interface IClearStrategy
{
    IEnumerable<INotification> GetNotificationsToClear(IReadOnlyList<INotification> notifications);
}
