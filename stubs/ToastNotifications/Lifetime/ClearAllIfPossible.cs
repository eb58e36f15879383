// Stand-in for ToastNotifications (not served here): clears every toast that may be closed.
using System.Collections.Generic;
using System.Linq;
using ToastNotifications.Core;

namespace ToastNotifications.Lifetime;

public class ClearAllIfPossible : IClearStrategy
{
    public IEnumerable<INotification> GetNotificationsToClear(IReadOnlyList<INotification> notifications)
        => notifications.Where(n => n.CanClose);
}
