/*
 * Holds the latest application events in a bounded in-memory queue and pushes each new event to
 * subscribed observers. Error, Notify and Trace write to the logger, wrap the message as a server
 * or user event according to TypeOfEventMessage, and then go through AddEvent. The queue and the
 * observer list have separate locks; observers are notified outside both, through a list that
 * Subscribe and RemoveObserver replace rather than mutate. Dispose completes the observers
 * subscribed at that moment.
 */
using Microsoft.Extensions.Logging;
using TelreRex.Client.SDK;
using TelreRex.Logging;

namespace TelreRex.Client.Models;

public class AppEventsLog : IAppEventsLog, IObservable<IAppEvent>
{
    /// <summary>
    /// Capacity of the queue; AddEvent drops the oldest entries beyond it.
    /// </summary>
    private const int Limit = 100;

    private readonly Queue<IAppEvent> _events = new();

    private readonly object _eventsSyncRoot = new();

    private readonly object _observersSyncRoot = new();

    private readonly ILogger _logger;
    private bool _disposed;

    /// <summary>
    /// Copy-on-write: never modified in place, so code holding the reference can enumerate it
    /// without locking.
    /// </summary>
    private IReadOnlyList<IObserver<IAppEvent>> _observers = Array.Empty<IObserver<IAppEvent>>();

    public AppEventsLog(ILoggerFactory loggerFactory)
    {
        if (loggerFactory == null) throw new ArgumentNullException(nameof(loggerFactory));
        _logger = loggerFactory.CreateLogger(nameof(AppEventsLog));
    }

    public void Dispose()
    {
        if(_disposed)
            return;

        _disposed = true;

        IReadOnlyList<IObserver<IAppEvent>> observers;

        lock (_observersSyncRoot)
        {
            observers = _observers;
            // Swapped under the lock and completed outside it; later notifications find an empty
            // list.
            _observers = Array.Empty<IObserver<IAppEvent>>();
        }

        foreach (IObserver<IAppEvent> observer in observers)
        {
            observer.OnCompleted();
        }
    }

    public void AddEvent(IAppEvent appEvent)
    {
        lock (_eventsSyncRoot)
        {
            _events.Enqueue(appEvent);

            // Enqueue first, then trim: adding the 101st event drops the first one, leaving 100.
            while (_events.Count > Limit)
            {
                _events.Dequeue();
            }
        }
        
        // Called after leaving the lock so observer code cannot hold up other readers and writers
        // of the queue.
        OnNewEvent(appEvent);
    }

    public void Error(Marker marker, string message, TypeOfEventMessage type, Exception? exception = null)
    {
        // Each public method pairs a logger level with a severity: Error with Error, Notify with
        // Info and Information, Trace with Debug and Debug.
        _logger.Error(exception, message);

        IAppEvent appEvent = CreateAppEvent(marker, message, type, AppEventSeverity.Error);

        AddEvent(appEvent);
    }

    public void Notify(Marker marker, string message, TypeOfEventMessage type, Exception? exception = null)
    {
        _logger.Info(exception, message);

        IAppEvent appEvent = CreateAppEvent(marker, message, type, AppEventSeverity.Information);

        AddEvent(appEvent);
    }

    public void Trace(Marker marker, string message, TypeOfEventMessage type, Exception? exception = null)
    {
        _logger.Debug(exception, message);

        IAppEvent appEvent = CreateAppEvent(marker, message, type, AppEventSeverity.Debug);

        AddEvent(appEvent);
    }

    private IAppEvent CreateAppEvent(Marker marker, string message, TypeOfEventMessage type, AppEventSeverity severity)
    {
        switch (type)
        {
            case TypeOfEventMessage.FromServer:
                return new ServerAppEvent(DateTime.Now, marker, message, severity);
            
            case TypeOfEventMessage.FromUser:
                return new UserEventAppEvent(DateTime.Now, marker, message, severity);
            
            default:
                return null!;
        }
    }

    public IReadOnlyList<UserEventAppEvent> GetUserEvents()
    {
        lock (_eventsSyncRoot)
        {
            // ToArray takes a snapshot under the lock, so callers can enumerate the result while
            // new events arrive.
            return _events.OfType<UserEventAppEvent>().ToArray();
        }
    }

    public IReadOnlyList<ServerAppEvent> GetServerAppEvent()
    {
        lock (_eventsSyncRoot)
        {
            return _events.OfType<ServerAppEvent>().ToArray();
        }
    }

    private void OnNewEvent(IAppEvent appEvent)
    {
        // The list reference is read once; subscribers added or removed during this loop affect
        // only later events.
        foreach (IObserver<IAppEvent> observer in _observers)
        {
            observer.OnNext(appEvent);
        }
    }

    public IDisposable Subscribe(IObserver<IAppEvent> observer)
    {
        lock (_observersSyncRoot)
        {
            // Subscribing the same observer twice adds it twice; each Subscription removes one
            // occurrence, because List.Remove removes only the first match.
            _observers = new List<IObserver<IAppEvent>>(_observers) { observer };

            return new Subscription(observer, this);
        }
    }

    private void RemoveObserver(IObserver<IAppEvent> observer)
    {
        lock (_observersSyncRoot)
        {
            List<IObserver<IAppEvent>> copy = new(_observers);

            copy.Remove(observer);

            _observers = copy;
        }
    }

    private sealed class Subscription : IDisposable
    {
        private readonly IObserver<IAppEvent> _observer;
        private readonly AppEventsLog _eventsLog;

        public Subscription(IObserver<IAppEvent> observer, AppEventsLog eventsLog)
        {
            _observer = observer;
            _eventsLog = eventsLog;
        }

        public void Dispose() => _eventsLog.RemoveObserver(_observer);
    }
}
