/*
 * Declares async storage for person checkpoint sessions. It creates sessions, ends one, lists the
 * running sessions, and reads sessions by request or by id. It also finds session ids that match a
 * request.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core;

public interface IPersonCheckpointSessionRepository
{
    Task<IReadOnlyList<PersonCheckpointSessionEvent>> GetRunningSessionsAsync(
        CancellationToken cancellationToken);

    /// <summary>
    /// Ends the session for the given checkpoint id and reports the outcome as a bool.
    /// </summary>
    Task<bool> EndSessionAsync(
        Guid checkpointId,
        CancellationToken cancellationToken);

    Task<IReadOnlyList<PersonCheckpointSessionEvent>> GetSessionsAsync(
        GetPersonCheckpointEventRequest request,
        CancellationToken cancellationToken);

    Task<PersonCheckpointSessionEvent> GetPersonCheckpointSessionAsync(
        Guid id,
        CancellationToken cancellationToken);

    /// <summary>
    /// Returns matching session ids only, not session objects.
    /// </summary>
    Task<IReadOnlyList<Guid>> FindPersonCheckpointsSessionsAsync(
        FindPersonCheckpointSessionsRequest request,
        CancellationToken cancellationToken);

    /// <summary>
    /// Returns a list, so one create request can produce several sessions.
    /// </summary>
    Task<IReadOnlyList<PersonCheckpointSessionEvent>> CreateSessionAsync(
        CreatePersonCheckpointEventRequest request,
        CancellationToken cancellationToken);
}
