/*
 * Keeps analytics event view models in ascending timestamp order and skips any event whose ID is
 * already in the list. The base AddCore checks CanAddEvent before calling AddItem, and this
 * AddItem checks it again before inserting in sorted position, so a duplicate is neither inserted
 * nor counted by type.
 */
using TelreRex.Client.SDK;

using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Client.ViewModels
{
    public class AnalyticsEventsCollection : EventsCollection<AnalyticsEventViewModel>
    {
        public AnalyticsEventsCollection()
        {
        }

        #region EventsCollection

        protected override void AddItem(AnalyticsEventViewModel ev)
        {
            if (!CanAddEvent(ev))
            {
                return;
            }

            // The list stays ordered by the same comparison, so each insert only has to walk back
            // past the later entries.
            AddSorted(Items, ev, ByAscendingTime);
        }

        private static int ByAscendingTime(IServerEvent e1, IServerEvent e2)
        {
            return e1.Timestamp.CompareTo(e2.Timestamp);
        }

        /// <summary>
        /// Walks back from the end while the existing item compares greater, then inserts after the
        /// first item that does not. For timestamps [1,3,5] and a new 4, it stops at index 1 and
        /// inserts at 2, giving [1,3,4,5]. A new item goes after any equal ones. An empty list
        /// gives -1 and inserts at 0.
        /// </summary>
        private static void AddSorted<T>(IList<T> list, T item, Func<T, T, int> comparer)
        {
            var insertPosition = list.Count - 1;
            for (; insertPosition >= 0 && comparer(list[insertPosition], item) > 0; insertPosition--)
            {
            }
            int insertAt = insertPosition + 1;
            list.Insert(insertAt, item);
        }

        public override void ClearEvents()
        {
            base.ClearEvents();
            // Forces a full collection, runs pending finalizers, then collects again so objects
            // released by those finalizers are reclaimed too.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            GC.WaitForPendingFinalizers();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        protected override Type GetEventType(AnalyticsEventViewModel ev) => ev.Event.GetType();
        protected override Type GetObjectType(AnalyticsEventViewModel ev) => ev.Event.ObjectClassType.GetType();

        protected override bool CanAddEvent(AnalyticsEventViewModel ev)
        {
            // Linear scan over all items, so each add costs time proportional to the collection
            // size.
            return Items.All(i => i.ID != ev.ID);
        }
        #endregion
    }
}
