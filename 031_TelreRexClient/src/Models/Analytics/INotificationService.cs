using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.Models.Analytics;

/// <summary>
/// Shows an event as a toast (027's NotificationService).
/// </summary>
public interface INotificationService
{
    Task NotifyAsync(MarkerEvent ev);
}
