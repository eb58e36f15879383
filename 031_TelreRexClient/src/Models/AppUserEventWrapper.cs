/*
 * Exposes a user event's server and sender fields by casting the base's wrapped event back to
 * UserEventAppEvent, the only type the constructor accepts.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public class AppUserEventWrapper : AppEventWrapperBase
{
    public AppUserEventWrapper(UserEventAppEvent @event) : base(@event)
    {
    }

    public string ServerName => ((UserEventAppEvent)_event).ServerName;
    public Marker ServerMarker => ((UserEventAppEvent)_event).ServerMarker;
    public string SenderName => ((UserEventAppEvent)_event).SenderName;
    public string SenderAddress => ((UserEventAppEvent)_event).SenderAddress;
}
