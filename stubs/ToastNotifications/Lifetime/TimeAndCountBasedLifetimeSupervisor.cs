// Stand-in for ToastNotifications (not served here): shows at most a number of toasts at once,
// closes each after its lifetime, and keeps at most a number waiting or shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using ToastNotifications.Core;

namespace ToastNotifications.Lifetime;

public class TimeAndCountBasedLifetimeSupervisor : INotificationsLifetimeSupervisor
{
    private readonly int _maximumShownCount;
    private readonly int _maximumCount;
    private readonly List<(INotification Notification, DateTime ShownAt)> _shown = new();
    private readonly Queue<INotification> _waiting = new();
    private readonly DispatcherTimer _timer;
    private TimeSpan _lifetime;

    /// <param name="lifetime">How long a toast stays on screen while not frozen.</param>
    /// <param name="maximumShownCount">How many toasts are on screen at once; the others wait.</param>
    /// <param name="maximumCount">How many toasts are kept, shown and waiting; past it the oldest
    /// that can be closed goes.</param>
    public TimeAndCountBasedLifetimeSupervisor(TimeSpan lifetime, int maximumShownCount, int maximumCount)
    {
        _lifetime = lifetime;
        _maximumShownCount = maximumShownCount;
        _maximumCount = maximumCount;
        _timer = new DispatcherTimer(TimeSpan.FromMilliseconds(200), DispatcherPriority.Normal, (_, _) => CloseExpired(), Dispatcher.CurrentDispatcher);
        _timer.Stop();
    }

    public event EventHandler<ShowNotificationEventArgs> ShowNotificationRequested;

    public event EventHandler<CloseNotificationEventArgs> CloseNotificationRequested;

    /// <summary>
    /// The toasts on screen, then those waiting.
    /// </summary>
    public IReadOnlyList<INotification> GetAllNotifications()
        => _shown.Select(s => s.Notification).Concat(_waiting).ToList();

    /// <summary>
    /// Applies to the toasts on screen as well.
    /// </summary>
    public void UpdateLifetime(TimeSpan lifetime) => _lifetime = lifetime;

    public void PushNotification(INotification notification)
    {
        if (notification is NotificationBase closable)
            closable.CloseAction = CloseNotification;

        _waiting.Enqueue(notification);
        DropOverflow();
        ShowWaiting();
    }

    public void CloseNotification(INotification notification)
    {
        var index = _shown.FindIndex(s => s.Notification == notification);
        if (index >= 0)
        {
            _shown.RemoveAt(index);
            CloseNotificationRequested?.Invoke(this, new CloseNotificationEventArgs(notification));
        }
        else if (_waiting.Contains(notification))
        {
            var rest = _waiting.Where(n => n != notification).ToList();
            _waiting.Clear();
            rest.ForEach(_waiting.Enqueue);
        }

        ShowWaiting();
    }

    public void ClearMessages(IClearStrategy clearStrategy)
    {
        foreach (var notification in clearStrategy.GetNotificationsToClear(GetAllNotifications()).ToList())
            CloseNotification(notification);
    }

    public void Dispose()
    {
        _timer.Stop();
        _shown.Clear();
        _waiting.Clear();
    }

    private void ShowWaiting()
    {
        while (_shown.Count < _maximumShownCount && _waiting.Count > 0)
        {
            var notification = _waiting.Dequeue();
            _shown.Add((notification, DateTime.UtcNow));
            ShowNotificationRequested?.Invoke(this, new ShowNotificationEventArgs(notification));
        }

        if (_shown.Count > 0)
            _timer.Start();
        else
            _timer.Stop();
    }

    private void DropOverflow()
    {
        while (_shown.Count + _waiting.Count > _maximumCount
               && GetAllNotifications().FirstOrDefault(n => n.CanClose) is { } oldest)
        {
            CloseNotification(oldest);
        }
    }

    /// <summary>
    /// A frozen toast starts its lifetime again from now; one that cannot close stays.
    /// </summary>
    private void CloseExpired()
    {
        var now = DateTime.UtcNow;
        for (var i = 0; i < _shown.Count; i++)
        {
            if (_shown[i].Notification.IsFrozen)
                _shown[i] = (_shown[i].Notification, now);
        }

        foreach (var expired in _shown.Where(s => s.Notification.CanClose && now - s.ShownAt >= _lifetime).ToList())
            CloseNotification(expired.Notification);
    }
}
