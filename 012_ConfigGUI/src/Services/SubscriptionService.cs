using System.ComponentModel;

namespace ConfigGUI.Services;

/// <summary>
/// PropertyChanged subscriptions to one property of an object each, dropped per object or all
/// together on Dispose.
/// </summary>
public sealed class SubscriptionService : IDisposable
{
    private readonly List<(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler)> _subscriptions = new();

    public void SubscribeToPropertyChanged(INotifyPropertyChanged source, string propertyName, PropertyChangedEventHandler handler)
    {
        PropertyChangedEventHandler filtered = (sender, e) =>
        {
            if (e.PropertyName == propertyName)
                handler(sender, e);
        };
        source.PropertyChanged += filtered;
        _subscriptions.Add((source, filtered));
    }

    public void Unsubscribe(INotifyPropertyChanged source)
    {
        foreach (var subscription in _subscriptions.Where(s => ReferenceEquals(s.Source, source)).ToList())
        {
            source.PropertyChanged -= subscription.Handler;
            _subscriptions.Remove(subscription);
        }
    }

    public void Dispose()
    {
        foreach (var (source, handler) in _subscriptions)
            source.PropertyChanged -= handler;
        _subscriptions.Clear();
    }
}
