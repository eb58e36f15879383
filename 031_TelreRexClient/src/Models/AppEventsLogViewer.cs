/*
 * Keeps two bounded views of recent application events, one for user events and one for system
 * events, and tracks for each how many are unread. The constructor preloads history from the
 * events log and then subscribes to it. Live events come in through OnNext and are marshalled to
 * the constructing thread's dispatcher, where the queues and counters are changed. CanAdd filters
 * out immediate repeats on both the preload and the live paths. The two ReadAll methods mark
 * entries as read and then recompute the counters from their Read flags.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using Catel.Windows.Threading;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public class AppEventsLogViewer : NotifyObject, IObserver<IAppEvent>, IDisposable
{
    #region Fields

    /// <summary>
    /// Dispatcher of whichever thread runs the constructor; OnNext routes every queue and counter
    /// update onto it.
    /// </summary>
    private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
    /// <summary>
    /// Applied only when live events arrive: once a queue holds more than 100 entries, the oldest
    /// are dequeued. Events preloaded by the constructor are not trimmed.
    /// </summary>
    private const int ViewLimit = 100;
    private readonly IDisposable _eventsSubscription;

    private int _unreadMessagesCount;
    private int _unreadSystemMessagesCount;
    /// <summary>
    /// Shared by user and system events. Live events of either kind can raise it, while
    /// ReadAllProgramsMessages recomputes it from system events alone.
    /// </summary>
    private AppEventSeverity _unreadMessagesHighestSeverity;

    #endregion

    #region Properties

    public int UnreadMessagesCount
    {
        get => _unreadMessagesCount;
        private set => SetProperty(ref _unreadMessagesCount, value);
    }
    public int UnreadSystemMessagesCount
    {
        get => _unreadSystemMessagesCount;
        private set => SetProperty(ref _unreadSystemMessagesCount, value);
    }
    public AppEventSeverity UnreadMessagesHighestSeverity
    {
        get => _unreadMessagesHighestSeverity;
        private set => SetProperty(ref _unreadMessagesHighestSeverity, value);
    }

    public ObservableQueue<AppEventWrapperBase> LastEvents { get; } = new();
    public ObservableQueue<AppEventWrapperBase> LastSystemEvents { get; } = new();

    #endregion

    #region Constructors

    public AppEventsLogViewer(IAppEventsLog eventsLog)
    {
        // Preloads history through the same duplicate filter that live events use.
        foreach (var e in eventsLog.GetUserEvents())
        {
            var wrapper = new AppUserEventWrapper(e);
            if (CanAdd(LastEvents, wrapper))
            {
                LastEvents.Enqueue(wrapper);
            }
        }

        foreach (var e in eventsLog.GetServerAppEvent())
        {
            var wrapper = new AppServerEventWrapper(e);
            if (CanAdd(LastSystemEvents, wrapper))
            {
                LastSystemEvents.Enqueue(wrapper);
            }
        }

        _eventsSubscription = eventsLog.Subscribe(this);
        // Every preloaded entry counts as unread, whatever its Read flag says.
        UnreadMessagesCount = LastEvents.Count;
        UnreadSystemMessagesCount = LastSystemEvents.Count;
        if (UnreadSystemMessagesCount > 0)
        {
            // Only system events seed the severity; when none are loaded it keeps its default
            // value.
            UnreadMessagesHighestSeverity = LastSystemEvents.Max(e => e.Severity);
        }
    }

    #endregion

    #region Methods

    public void ReadAllUsersMessages()
    {
        foreach (var msg in LastEvents)
        {
            msg.Read = true;
        }

        // The count is rebuilt from the Read flags of the entries just marked, not simply set to
        // zero.
        var unreads = LastEvents.Where(e => !e.Read).ToArray();
        UnreadMessagesCount = unreads.Length;
    }

    public void ReadAllProgramsMessages()
    {
        foreach (var msg in LastSystemEvents)
        {
            msg.Read = true;
        }

        var unreads = LastSystemEvents.Where(e => !e.Read).ToArray();
        UnreadSystemMessagesCount = unreads.Length;
        // When nothing is unread, severity falls back to AppEventSeverity.Event.
        UnreadMessagesHighestSeverity = UnreadSystemMessagesCount > 0
            ? unreads.Max(e => e.Severity)
            : AppEventSeverity.Event;
    }

    #endregion

    #region IObserver<IAppEvent> Members

    public void OnNext(IAppEvent @event)
    {
        // Events of any other type are ignored.
        if (@event is ServerAppEvent sae)
        {
            var wrapper = new AppServerEventWrapper(sae);
            // The event is wrapped on the calling thread; the queue and counters change only on
            // the dispatcher thread.
            _dispatcher.BeginInvokeIfRequired(OnNextServersEvent, wrapper);
        }
        else if (@event is UserEventAppEvent uea)
        {
            var wrapper = new AppUserEventWrapper(uea);
            _dispatcher.BeginInvokeIfRequired(OnNextUserEvents, wrapper);
        }
    }

    private void OnNextServersEvent(AppEventWrapperBase @event)
    {
        if (!CanAdd(LastSystemEvents, @event))
            return;

        LastSystemEvents.Enqueue(@event);
        // Example: the queue holds 100 entries, 3 of them unread, and an unread event arrives. The
        // count rises to 4 and the queue grows to 101. Dropping the oldest entry brings the count
        // back to 3 if that entry was unread.
        var unreadCount = UnreadSystemMessagesCount;
        if (!@event.Read)
            unreadCount++;

        while (LastSystemEvents.Count > ViewLimit)
        {
            var removed = LastSystemEvents.Dequeue();
            if (!removed.Read)
                unreadCount--;
        }

        UnreadSystemMessagesCount = unreadCount;
        // Severity only rises here; it is lowered only by ReadAllProgramsMessages.
        if (UnreadMessagesHighestSeverity < @event.Severity)
        {
            UnreadMessagesHighestSeverity = @event.Severity;
        }
    }

    private void OnNextUserEvents(AppEventWrapperBase @event)
    {
        if (!CanAdd(LastEvents, @event))
            return;

        LastEvents.Enqueue(@event);
        var unreadCount = UnreadMessagesCount;
        if (!@event.Read)
            unreadCount++;

        while (LastEvents.Count > ViewLimit)
        {
            var removed = LastEvents.Dequeue();
            if (!removed.Read)
                unreadCount--;
        }

        UnreadMessagesCount = unreadCount;
        if (UnreadMessagesHighestSeverity < @event.Severity)
        {
            UnreadMessagesHighestSeverity = @event.Severity;
        }
    }

    private static bool CanAdd(ObservableQueue<AppEventWrapperBase> events, AppEventWrapperBase @event)
    {
        // Events carrying a server marker bypass duplicate suppression.
        if (@event.Marker.IsServerMarker())
            return true;

        if (events.Count == 0)
            return true;

        // Only the newest entry is compared. An event that repeats the entry just before it is
        // dropped, but one matching an older entry is still added.
        var last = events.LastEntry();
        return !AppEventWrapperBase.IsSame(last, @event);
    }

    public void ClearEvents()
    {
        UnreadMessagesCount = 0;
        LastEvents.Clear();
    }

    public void ClearSystemEvents()
    {
        UnreadSystemMessagesCount = 0;
        LastSystemEvents.Clear();
    }

    public void OnError(Exception error)
    {
    }

    public void OnCompleted()
    {
    }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
        // Ends the log subscription so that OnNext is no longer called.
        _eventsSubscription.Dispose();
    }

    #endregion
}
