/*
 * Declares a disposable alarm checker for person checkpoint sessions. It raises command-session
 * events, creates or modifies an event by an optional id, and returns the running session for a
 * condition.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core.AlarmEvents;

public interface IPersonCheckpointSessionManager :
    IAlarmEventsChecker,
    IDisposable
{
    event EventHandler<PersonCheckpointCommandSessionEvent> NewEvent;
    Task CreateModifyEventAsync(Guid? id, CancellationToken cancellationToken);
    PersonCheckpointSessionEvent GetRunningSession(Guid conditionId);
}
