/*
 * One parking edit; ExecuteAsync takes no input and returns a list of ParkingEvent.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    public interface IParkingEditStrategy
    {
        Task<IReadOnlyList<ParkingEvent>> ExecuteAsync();
    }
}
