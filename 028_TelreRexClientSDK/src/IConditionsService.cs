/*
 * Finds per-server condition managers by server marker, by a set of channels, or all active ones.
 */
using System.Collections.Generic;

namespace TelreRex.Client.SDK;

public interface IConditionsService
{
    IServerConditions TryGetManager(Marker serverMarker);
    IEnumerable<IServerConditions> GetActiveManagers(IEnumerable<IServerChannel> channels);

    IEnumerable<IServerConditions> GetAllActiveManagers();
}
