using System;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.Models.Analytics;

/// <summary>
/// Ленивая подписка на аналитику, работает в следующем режиме - подписываемся + отписываемся/создаем коннекшн/закрываем коннекшн/.../
/// </summary>
internal class LazyEventSubscription : IEventSubscription
{
    /// <summary>
    /// Only one upstream subscription exists at a time. SetTarget and Dispose both release it
    /// before dropping it.
    /// </summary>
    private IEventSubscription _targetSubscription;

    public event EventHandler<MarkerEvent> NewEvent;
    public event EventHandler Disposed;

    public void Dispose()
    {
        // The target is closed first, so no NewEvent can arrive while Disposed handlers run.
        // NewEvent subscribers are not removed here. A later SetTarget still works and will
        // deliver to them again.
        CloseExistingSubscription();

        //Забираю подписки у всех обработчиков и тем самым пытаюсь закрыть связь из-за циклической зависимости
        Disposed?.Invoke(this, EventArgs.Empty);
    }

    private void CloseExistingSubscription()
    {
        if (_targetSubscription == null)
        {
            return;
        }
        // Unhooking before Dispose stops a late event from the old source reaching our
        // subscribers.
        _targetSubscription.NewEvent -= OnNewEvent;
        _targetSubscription.Dispose();
        _targetSubscription = null;
    }

    public void SetTarget(IEventSubscription subscription)
    {
        // Replacing a target disposes the previous one, so the caller hands over ownership of
        // every subscription passed in. A null argument throws only after the old target is
        // already closed.
        CloseExistingSubscription();

        _targetSubscription = subscription;
        _targetSubscription.NewEvent += OnNewEvent;
    }

    /// <summary>
    /// The original sender is forwarded, so handlers see the upstream subscription rather than this
    /// wrapper.
    /// </summary>
    private void OnNewEvent(object sender, MarkerEvent e) => NewEvent?.Invoke(sender, e);

}
