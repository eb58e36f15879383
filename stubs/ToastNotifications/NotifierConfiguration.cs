// Stand-in for ToastNotifications (not served here): what a Notifier is built with.
using System.Windows.Threading;
using ToastNotifications.Core;
using ToastNotifications.Lifetime;
using ToastNotifications.Position;

namespace ToastNotifications;

public class NotifierConfiguration
{
    public IPositionProvider PositionProvider { get; set; }

    public INotificationsLifetimeSupervisor LifetimeSupervisor { get; set; }

    /// <summary>
    /// The thread that the toasts' window lives on.
    /// </summary>
    public Dispatcher Dispatcher { get; set; }

    public DisplayOptions DisplayOptions { get; } = new();
}
