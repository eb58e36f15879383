/*
 * Declares asynchronous access to stored wagon recognition events: getting events for a request,
 * finding event Guids for a request, and modifying one event, which returns a stored event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core;

public interface IWagonRepository
{
    Task<IReadOnlyList<StoredWagonRecognizedEvent>> GetEventsAsync(
        GetWagonEventsRequest getNumberRequest, CancellationToken cancellationToken);
    
    Task<IReadOnlyList<Guid>> FindEventsAsync(
        FindWagonEventsRequest findEventsRequest, CancellationToken cancellationToken);

    Task<StoredWagonRecognizedEvent> ModifyWagonEventAsync(
        ModifyWagonEventRequest modifyRequest, CancellationToken cancellationToken);
}
