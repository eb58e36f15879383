using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.SDK;

/// <summary>
/// A subscription whose events its owner raises; disposing it tells the owner through Disposed,
/// once.
/// </summary>
public class ManualEventSubscription : IEventSubscription
{
    private int _isDisposed;

    public event EventHandler<MarkerEvent> NewEvent;

    public event EventHandler Disposed;

    public void RaiseEvent(object sender, MarkerEvent markerEvent) => NewEvent?.Invoke(sender, markerEvent);

    public void Dispose()
    {
        if (Interlocked.Exchange(ref _isDisposed, 1) == 0)
            Disposed?.Invoke(this, EventArgs.Empty);
    }
}
