/*
 * Base for wrappers around an IAppEvent: it exposes the event's source, message and severity
 * directly, copies the timestamp into a change-notifying property, and carries a settable Read
 * flag.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public abstract class AppEventWrapperBase : NotifyObject
{
    protected readonly IAppEvent _event;

    private DateTime _timeStamp;

    public DateTime TimeStamp
    {
        get { return _timeStamp; }
        private set { SetProperty(ref _timeStamp, value); }
    }

    public Marker Marker => _event.Source;

    /// <summary>
    /// Formats as host:port, for example Host "srv" with Port 8080 gives "srv:8080".
    /// </summary>
    public string SourceMarker => $"{_event.Source.Host}:{_event.Source.Port}";

    public string Message => _event.Message;

    public AppEventSeverity Severity => _event.Severity;

    public bool Read { get; set; }

    protected AppEventWrapperBase(IAppEvent @event)
    {
        _event = @event;
        TimeStamp = _event.TimeStamp;
    }
    
    /// <summary>
    /// Treats two wrappers as duplicates only when both are Error severity with equal markers and
    /// culture-equal messages; two Error events from one server with the same text match, while two
    /// identical Information events never do.
    /// </summary>
    public static bool IsSame(AppEventWrapperBase ev1, AppEventWrapperBase ev2)
    {
        if (ev1 == null) return false;
        if (ev2 == null) return false;
        if (ev1.Severity != ev2.Severity) return false;
        if (ev1.Marker != ev2.Marker) return false;
        if (ev1.Severity != AppEventSeverity.Error) return false;
        if (!string.Equals(ev1.Message, ev2.Message, StringComparison.CurrentCulture)) return false;
        return true;
    }
}
