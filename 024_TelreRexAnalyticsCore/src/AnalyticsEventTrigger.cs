/*
 * Base for triggers that fire when a frame result holds at least one event of one type that passes
 * a per-event filter.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public abstract class AnalyticsEventTrigger<TAnalyticsEvent> : IAutomationTrigger
        where TAnalyticsEvent : AnalyticsEvent
    {
        public bool Matches(FrameResult result)
        {
            // Stops at the first event that passes, so later events of the same type are not
            // checked.
            for (var i = 0; i < result.Events.Count; i++)
                if (result.Events[i] is TAnalyticsEvent ev && Matches(ev, result.Objects))
                    return true;

            return false;
        }

        /// <summary>
        /// The default filter accepts every event, so subclasses without an override fire on event
        /// type alone.
        /// </summary>
        protected virtual bool Matches(TAnalyticsEvent ev, IReadOnlyList<AnalyticsObject> objects) => true;
    }
}
