/*
 * Fires on a line-crossed-in event whose LineID equals the configured one; no value matches every
 * line.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public class LineCrossedInTrigger : AnalyticsEventTrigger<LineCrossedInEvent>
    {
        public int LineID { get; set; }

        protected override bool Matches(LineCrossedInEvent ev, IReadOnlyList<AnalyticsObject> objects)
        {
            return LineID == ev.LineID;
        }
    }
}
