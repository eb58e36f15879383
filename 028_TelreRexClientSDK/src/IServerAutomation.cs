/*
 * Lists a server's automation user events asynchronously, and raises one by its id with a
 * synchronous call.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.SDK;

public interface IServerAutomation : INotifyPropertyChanged
{
    Task<IReadOnlyList<IAutomationUserEvent>> GetAllUserEventsAsync(CancellationToken cancellationToken);
    void RaiseUserEventById(int eventId);
}
