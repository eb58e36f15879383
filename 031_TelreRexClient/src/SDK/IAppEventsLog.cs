namespace TelreRex.Client.SDK;

/// <summary>
/// The client's events log: the newest events in memory, each pushed to the subscribers
/// (AppEventsLog).
/// </summary>
public interface IAppEventsLog : IObservable<IAppEvent>, IDisposable
{
    void AddEvent(IAppEvent appEvent);

    void Error(Marker marker, string message, TypeOfEventMessage type = TypeOfEventMessage.FromServer, Exception? exception = null);

    void Notify(Marker marker, string message, TypeOfEventMessage type = TypeOfEventMessage.FromServer, Exception? exception = null);

    void Trace(Marker marker, string message, TypeOfEventMessage type = TypeOfEventMessage.FromServer, Exception? exception = null);

    IReadOnlyList<UserEventAppEvent> GetUserEvents();

    IReadOnlyList<ServerAppEvent> GetServerAppEvent();
}
