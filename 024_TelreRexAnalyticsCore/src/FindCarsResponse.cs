/*
 * Car search result: a count plus the returned car properties.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public class FindCarsResponse
    {
        public int Count { get; set; }

        public IReadOnlyList<CarProperties> CarProperties { get; set; }
    }
}
