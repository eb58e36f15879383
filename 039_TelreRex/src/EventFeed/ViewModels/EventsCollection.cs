/*
 * Holds analytics event view models newest-first, with a dictionary from event ID to the held
 * instance. A repeated ID returns the instance already held instead of adding a second one, and
 * the oldest events are trimmed to make room for a new one.
 */
using System.Diagnostics;
using TelreRex.Client.ViewModels;

namespace TelreRex.EventFeed.ViewModels
{
    using System.Collections.Generic;

    public class EventsCollection:AnalyticsEventsCollection
    {
        /// <summary>
        /// Kept in step with Items through RemapTypesOnAdd and RemapTypesOnRemove, so each ID maps
        /// to at most one held event.
        /// </summary>
        protected readonly Dictionary<string, AnalyticsEventViewModel> EventIDMap = new Dictionary<string, AnalyticsEventViewModel>();

        /// <summary>
        /// A null ID returns null and adds nothing; a known ID returns the held instance and the
        /// argument is dropped.
        /// </summary>
        public virtual AnalyticsEventViewModel AddRecycledEvent(AnalyticsEventViewModel @event)
        {
            if (@event.ID == null)
                return null;

            if (EventIDMap.TryGetValue(@event.ID, out var ev))
                return ev;

            // Trims to MaxCount - 1 first so the list is back at MaxCount after the add; e.g.
            // MaxCount 100 with 100 held drops the last, oldest one.
            RemoveExcessCore(MaxCount - 1);

            AddCore(@event);
            return @event;
        }

        protected override bool CanAddEvent(AnalyticsEventViewModel ev)
        {
            return true;
        }

        protected override void AddItem(AnalyticsEventViewModel ev)
        {
            int i = 0;

            // Stops at the first item not later than ev, keeping Items newest-first; with
            // timestamps 10, 8, 5 a new 8 lands at index 1, ahead of the old 8, and a new 3 goes
            // to the end.
            for (; i < Items.Count; i++)
            {
                if (Items[i].Timestamp <= ev.Timestamp)
                    break;
            }

            Items.Insert(i, ev);
        }

        public void RemoveExcess()
        {
            RemoveExcessCore(MaxCount);
        }

        protected void RemoveExcessCore(int maxCount)
        {
            // Removes from the end, which under the newest-first order is the oldest event, and
            // unmaps each one.
            while (Items.Count > maxCount)
            {
                var ev = Items[Items.Count - 1];
                Items.RemoveAt(Items.Count - 1);
                RemapTypesOnRemove(ev);
            }
        }

        protected override void RemapTypesOnAdd(AnalyticsEventViewModel ev)
        {
            base.RemapTypesOnAdd(ev);

            // Dictionary.Add throws if the ID is already mapped, so the same event must not be
            // added twice.
            EventIDMap.Add(ev.ID, ev);
        }

        protected override void RemapTypesOnRemove(AnalyticsEventViewModel ev)
        {
            base.RemapTypesOnRemove(ev);

            EventIDMap.Remove(ev.ID);
        }

        public override void ClearEvents()
        {
            EventIDMap.Clear();

            base.ClearEvents();
        }

        [Conditional("DEBUG")]
        void EnsureEventMapCorrect()
        {
        }
    }
}
