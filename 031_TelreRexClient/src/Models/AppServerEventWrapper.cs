/*
 * Wraps server-originated events only; all behavior comes from AppEventWrapperBase.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public class AppServerEventWrapper : AppEventWrapperBase
{
    public AppServerEventWrapper(ServerAppEvent @event) : base(@event)
    {
    }
}
