/*
 * Extends the checkpoint session repository with changing a checkpoint event, reported as a bool,
 * and reading one event by its id.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core;

public interface IPersonCheckpointRepository : IPersonCheckpointSessionRepository
{
    Task<bool> ModifyEventAsync(
        ModifyPersonCheckpointEventRequest request,
        CancellationToken cancellationToken);

    Task<PersonCheckpointEvent> GetPersonCheckpointEventAsync(
        Guid checkpointEventId, 
        CancellationToken cancellationToken);
}
