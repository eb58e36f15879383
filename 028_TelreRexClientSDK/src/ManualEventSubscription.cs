using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.SDK;

/// <summary>
/// An event subscription whose events its source raises by hand; Disposed tells the source that
/// the subscriber has left.
/// </summary>
public class ManualEventSubscription : IEventSubscription
{
    private int _disposed;

    public event EventHandler<MarkerEvent> NewEvent;

    public event EventHandler Disposed;

    public void RaiseEvent(object sender, MarkerEvent markerEvent)
    {
        NewEvent?.Invoke(sender, markerEvent);
    }

    /// <summary>
    /// Raises Disposed once, however often it is called.
    /// </summary>
    public void Dispose()
    {
        if (Interlocked.Exchange(ref _disposed, 1) == 0)
        {
            Disposed?.Invoke(this, EventArgs.Empty);
        }
    }
}
