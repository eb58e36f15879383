/*
 * Fires on a recognized wagon number equal to the configured Number, or on any wagon number when
 * Number is null.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public class WagonNumberRecognizedTrigger : AnalyticsEventTrigger<WagonNumberRecognizedEvent>
    {
        public string Number { get; set; }

        protected override bool Matches(WagonNumberRecognizedEvent ev, IReadOnlyList<AnalyticsObject> objects)
        {
            if (Number == null)
                return true;

            // The comparison is ordinal and case-sensitive, unlike CarTrigger, and a
            // whitespace-only Number is compared as given.
            return ev.Number == Number;
        }
    }
}
