/*
 * Updates a person checkpoint event on the server named by the marker and returns a bool result.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.SDK;

public interface IPersonCheckpointEventsService
{
    Task<bool> UpdateEvent(Marker serverMarker, Reports.UpdatePersonCheckpointEventRequest ev, CancellationToken cancellationToken);
}
