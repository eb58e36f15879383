/*
 * Fires on a line-crossed-out event whose LineID equals the configured one; no value matches every
 * line.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public class LineCrossedOutTrigger : AnalyticsEventTrigger<LineCrossedOutEvent>
    {
        public int LineID { get; set; }

        protected override bool Matches(LineCrossedOutEvent ev, IReadOnlyList<AnalyticsObject> objects)
        {
            return LineID == ev.LineID;
        }
    }
}
