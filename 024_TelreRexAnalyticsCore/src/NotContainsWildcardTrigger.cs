/*
 * Inverts the WildcardTriggerBase filter, so a CodeRecognizedEvent passes only when the base check
 * rejects it.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public class NotContainsWildcardTrigger : WildcardTriggerBase
    {
        protected override bool Matches(CodeRecognizedEvent ev, IReadOnlyList<AnalyticsObject> objects)
        {
            return !base.Matches(ev, objects);
        }
    }
}
