/*
 * Defines a parking edit as an async step that returns the parking events it produced, and
 * composes a remove step with an add step for edits that replace one trace with another.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    public interface IParkingEditStrategy
    {
        Task<IReadOnlyList<ParkingEvent>> ExecuteAsync();
    }

    public class FullParkingStrategy : IParkingEditStrategy
    {
        private SingleParkingStrategy Remove { get; }
        private SingleParkingStrategy Add { get; }
        public FullParkingStrategy(SingleParkingStrategy add, SingleParkingStrategy remove)
        {
            Add = add ?? throw new System.ArgumentNullException(nameof(add));
            Remove = remove ?? throw new System.ArgumentNullException(nameof(remove));
        }

        public async Task<IReadOnlyList<ParkingEvent>> ExecuteAsync()
        {
            // The removal finishes before the addition starts, and its events come first in the
            // combined list.
            var removeEvents = await Remove.ExecuteAsync().ConfigureAwait(false);
            var addEvents = await Add.ExecuteAsync().ConfigureAwait(false);
            return removeEvents.Concat(addEvents).ToList();
        }
    }
}
