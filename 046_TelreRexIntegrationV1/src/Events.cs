/*
 * Turns property-change notifications from pins and channels into typed marker events that are
 * delivered to per-consumer subscriptions. Each subscriber watches one INotifyPropertyChanged
 * owner and keeps its handler attached only while at least one subscription it handed out is still
 * live. A change to the watched property name, or a tick of an optional periodic timer, makes the
 * concrete subscriber read the current state. If that state matches, it builds an event stamped
 * with the server time and raises it on every live subscription. Channel subscribers also hold a
 * notifications subscription from the manager for as long as their handler is attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using TelreRex.IntegrationV1.Channel;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.IntegrationV1
{
    /// <summary>
    /// The subscriber list is built once in the constructor, and both entries wrap the same pin.
    /// </summary>
    internal class DominationPinEventDistributor : BaseEventDistributor
    {
        private GpioPin Pin { get; }
        protected override IReadOnlyList<IDominationEventSubscriber> Subscribers { get; }

        public DominationPinEventDistributor(GpioPin pin)
        {
            Pin = pin ?? throw new ArgumentNullException(nameof(pin));
            Subscribers = new IDominationEventSubscriber[]
            {
                new PinConnectedEventSubscriber(Pin),
                new PinDisconnectedEventSubscriber(Pin)
            };
        }
    }

    /// <summary>
    /// Reference-counts the hookup to the source by live subscriptions. Two Subscribe calls attach
    /// the source once and leave two entries in the list. Disposing one entry leaves the source
    /// attached, and disposing the second calls Unsubscribe.
    /// </summary>
    internal abstract class BaseDominationEventSubscriber<TMyEventType> : IDominationEventSubscriber, IDisposable
        where TMyEventType : MarkerEvent
    {
        /// <summary>
        /// A single lock guards both the list and the flag, so attaching or detaching the source
        /// and changing the list cannot interleave.
        /// </summary>
        private readonly object _subscribeLocker = new object();

        protected Type TargetType { get; } = typeof(TMyEventType);

        private readonly List<ManualEventSubscription> _subscriptions = new List<ManualEventSubscription>();
        /// <summary>
        /// True while the source is attached; it stops a second Subscribe() from attaching the
        /// handler twice.
        /// </summary>
        private bool _isSubscriptionExists;

        protected abstract void Subscribe();
        protected abstract void Unsubscribe();

        public virtual bool EventTypeMatch(Type eventType)
        {
            // Uses exact type equality, so a type derived from TMyEventType does not match unless
            // a subclass overrides this.
            return eventType == TargetType;
        }

        /// <summary>
        /// Attaches the source on the first call only, and returns a new subscription on every
        /// call.
        /// </summary>
        public IEventSubscription Subscribe(Type eventType)
        {
            lock (_subscribeLocker)
            {
                if (!_isSubscriptionExists)
                {
                    // The flag is set only after Subscribe() returns, so if attaching throws, the
                    // flag stays false and the next call tries again.
                    Subscribe();
                    _isSubscriptionExists = true;
                }

                ManualEventSubscription newSubscription = new ManualEventSubscription();
                // The disposal handler is what lowers the count and finally detaches the source.
                newSubscription.Disposed += NewSubscriptionOnDisposed;
                _subscriptions.Add(newSubscription);

                return newSubscription;
            }
        }

        bool IDominationEventSubscriber.EventTypeMatch<TEventType>()
        {
            return EventTypeMatch(typeof(TEventType));
        }

        IEventSubscription IDominationEventSubscriber.Subscribe<TEventType>()
        {
            // TEventType is not consulted here; the subscription is always made for this
            // subscriber's own event type.
            return Subscribe(TargetType);
        }

        private void NewSubscriptionOnDisposed(object sender, EventArgs e)
        {
            // The disposal handler relies on the sender being the subscription itself; any other
            // sender is ignored.
            if (!(sender is ManualEventSubscription subscription))
            {
                return;
            }

            lock (_subscribeLocker)
            {
                _subscriptions.Remove(subscription);
                // The source is detached only when the last subscription goes away.
                if (_subscriptions.Count == 0)
                {
                    if (_isSubscriptionExists)
                    {
                        Unsubscribe();
                        _isSubscriptionExists = false;
                    }
                }
            }
        }

        protected void OnEventOccurred(TMyEventType occurredEvent)
        {
            ManualEventSubscription[] localSubscriptions;
            lock (_subscribeLocker)
            {
                // Copies the list under the lock and raises events outside it. A handler can then
                // subscribe or dispose during delivery without changing the list being enumerated,
                // and delivery does not block other threads.
                localSubscriptions = _subscriptions.ToArray();
            }

            foreach (ManualEventSubscription subscription in localSubscriptions)
            {
                subscription.RaiseEvent(this, occurredEvent);
            }
        }

        /// <summary>
        /// Detaches the source and drops every subscription from the list.
        /// </summary>
        public virtual void Dispose()
        {
            Unsubscribe();
            _subscriptions.Clear();
        }
    }

    internal abstract class PropertyChangedEventSubscriber<TEventType> : BaseDominationEventSubscriber<TEventType>
        where TEventType : MarkerEvent
    {
        /// <summary>
        /// Created only by the constructor that takes a period; otherwise it is null, which is why
        /// it is used with ?.
        /// </summary>
        private readonly Timer _timer;

        protected abstract string PropertyName { get; }

        private INotifyPropertyChanged PropertyOwner { get; }
        private TimeSpan Period { get; }

        protected PropertyChangedEventSubscriber(INotifyPropertyChanged propertyOwner)
        {
            PropertyOwner = propertyOwner ?? throw new ArgumentNullException(nameof(propertyOwner));
        }

        protected PropertyChangedEventSubscriber(INotifyPropertyChanged propertyOwner, TimeSpan period)
            : this(propertyOwner)
        {
            // A zero or negative period is rejected before the timer is created.
            if (period <= TimeSpan.Zero)
            {
                throw new ArgumentException("Period should be positive!", nameof(period));
            }
            Period = period;

            // The timer starts at construction, whether or not anyone has subscribed, and first
            // fires one period later.
            _timer = new Timer(PeriodTimerOnTick, null, Period, Period);
        }

        protected override void Subscribe()
        {
            PropertyOwner.PropertyChanged += Channel_PropertyChanged;
        }

        protected override void Unsubscribe()
        {
            PropertyOwner.PropertyChanged -= Channel_PropertyChanged;
        }

        public override void Dispose()
        {
            PropertyOwner.PropertyChanged -= Channel_PropertyChanged;
            _timer?.Dispose();
            base.Dispose();
        }

        private void PeriodTimerOnTick(object state)
        {
            OnPropertyChanged();
        }
        /// <summary>
        /// Only exact name matches count. A null or empty PropertyName does not match, and other
        /// properties are ignored.
        /// </summary>
        private void Channel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == PropertyName)
            {
                // Restarts the countdown so that the next tick comes one full period after a real
                // change. For example, with 0.25 s, a change 0.1 s after a tick pushes the next
                // tick from 0.15 s to 0.25 s later.
                _timer?.Change(Period, Period);
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Implementors read the current state themselves. This may run on a timer thread or on
        /// whichever thread raised PropertyChanged.
        /// </summary>
        protected abstract void OnPropertyChanged();
    }

    /// <summary>
    /// Uses the constructor without a period, so only real State notifications are checked, and an
    /// event is raised only when State is false.
    /// </summary>
    internal class PinDisconnectedEventSubscriber : PropertyChangedEventSubscriber<PinDisconnectedEvent>
    {
        private GpioPin Pin { get; }
        protected override string PropertyName => "State";

        public PinDisconnectedEventSubscriber(GpioPin pin)
            : base(pin)
        {
            Pin = pin ?? throw new ArgumentNullException(nameof(pin));
        }

        protected override void OnPropertyChanged()
        {
            if (Pin.State == false)
            {
                PinDisconnectedEvent pinDisconnectedEvent = new PinDisconnectedEvent(Pin.Marker)
                { Timestamp = Pin.ChannelOwner.Server.Time };
                OnEventOccurred(pinDisconnectedEvent);
            }
        }
    }
    /// <summary>
    /// Because of the 0.25 s timer, an alarm is raised right away on a HasAlarm change and then
    /// about every 0.25 s for as long as HasAlarm stays true.
    /// </summary>
    internal class AlarmEventSubscriber : PropertyChangedEventSubscriber<ChannelAlarm>
    {
        private DominationServerChannel Channel { get; }
        protected override string PropertyName => "HasAlarm";

        private readonly INotificationsSubscriptionsManager _subscriptionsManager;
        private IDisposable _notificationsSubscription;

        public AlarmEventSubscriber(DominationServerChannel channel, INotificationsSubscriptionsManager subscriptionsManager)
            :base(channel, TimeSpan.FromSeconds(0.25))
        {
            _subscriptionsManager = subscriptionsManager ?? throw new ArgumentNullException(nameof(subscriptionsManager));
            // A null channel has already been rejected by the base constructor.
            Channel = channel;
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            // The property handler is attached before the notifications subscription is taken, and
            // both last until Unsubscribe.
            _notificationsSubscription = _subscriptionsManager.Subscribe(EventSubscriptionMode.WithoutImage);
        }

        protected override void Unsubscribe()
        {
            base.Unsubscribe();
            // Nulling the field after disposing means a later Unsubscribe, for example from
            // Dispose, does not dispose the subscription again.
            _notificationsSubscription?.Dispose();
            _notificationsSubscription = null;
        }

        protected override void OnPropertyChanged()
        {
            if (Channel.HasAlarm)
            {
                ChannelAlarm alarm = new ChannelAlarm(Channel.Marker) {
                    Timestamp = Channel.Server.Time };

                OnEventOccurred(alarm);
            }
        }
    }
    /// <summary>
    /// Shares IsNoSignal with RestoreSignalEventSubscriber. When both are attached, each
    /// notification for that property yields a lost-signal or a restore event, but never both.
    /// </summary>
    internal class LostSignalEventSubscriber : PropertyChangedEventSubscriber<ChannelLostSignal>
    {
        private DominationServerChannel Channel { get; }
        protected override string PropertyName => "IsNoSignal";

        private readonly INotificationsSubscriptionsManager _subscriptionsManager;
        private IDisposable _notificationsSubscription;

        public LostSignalEventSubscriber(DominationServerChannel channel,
            INotificationsSubscriptionsManager subscriptionsManager)
            : base(channel)
        {
            _subscriptionsManager = subscriptionsManager ?? throw new ArgumentNullException(nameof(subscriptionsManager));
            Channel = channel ?? throw new ArgumentNullException(nameof(channel));
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            _notificationsSubscription = _subscriptionsManager.Subscribe(EventSubscriptionMode.WithoutImage);
        }

        protected override void Unsubscribe()
        {
            base.Unsubscribe();
            _notificationsSubscription?.Dispose();
            _notificationsSubscription = null;
        }

        protected override void OnPropertyChanged()
        {
            // There is no timer here, so an event is raised once for each IsNoSignal notification
            // that finds the signal lost.
            if (Channel.IsNoSignal)
            {
                ChannelLostSignal alarm = new ChannelLostSignal(Channel.Marker)
                { Timestamp = Channel.Server.Time };

                OnEventOccurred(alarm);
            }
        }
    }
    /// <summary>
    /// Raises ChannelRestoreSignal for any IsNoSignal notification that finds the signal present,
    /// including notifications that carry no real change.
    /// </summary>
    internal class RestoreSignalEventSubscriber : PropertyChangedEventSubscriber<ChannelRestoreSignal>
    {
        private DominationServerChannel Channel { get; }
        protected override string PropertyName => "IsNoSignal";

        private readonly INotificationsSubscriptionsManager _subscriptionsManager;
        private IDisposable _notificationsSubscription;

        public RestoreSignalEventSubscriber(DominationServerChannel channel,
            INotificationsSubscriptionsManager subscriptionsManager)
            : base(channel)
        {
            _subscriptionsManager = subscriptionsManager ?? throw new ArgumentNullException(nameof(subscriptionsManager));
            Channel = channel ?? throw new ArgumentNullException(nameof(channel));
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            _notificationsSubscription = _subscriptionsManager.Subscribe(EventSubscriptionMode.WithoutImage);
        }

        protected override void Unsubscribe()
        {
            base.Unsubscribe();
            _notificationsSubscription?.Dispose();
            _notificationsSubscription = null;
        }

        protected override void OnPropertyChanged()
        {
            if (!Channel.IsNoSignal)
            {
                ChannelRestoreSignal alarm = new ChannelRestoreSignal(Channel.Marker)
                { Timestamp = Channel.Server.Time };

                OnEventOccurred(alarm);
            }
        }
    }
}
