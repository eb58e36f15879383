/*
 * Extends the ID-keyed event list so that an event whose ID is already held as a
 * MultiCameraEventViewModel is folded into that group instead of being added. It also counts held
 * events per object type. The counts rise and fall through the RemapTypesOnAdd and
 * RemapTypesOnRemove overrides. ObjectTypesChanged fires with a fresh set of types only when a
 * type appears or disappears, not on every count change.
 */
using System;
using System.Collections.Generic;
using TelreRex.Client.ViewModels;

namespace TelreRex.EventFeed.ViewModels
{
    public class MultiCameraEventsCollection : EventsCollection
    {
        /// <summary>
        /// Number of held events per object type; a type is present only while its count is at
        /// least 1.
        /// </summary>
        private readonly Dictionary<Type, int> _objectTypeMap = new Dictionary<Type, int>();
        public event EventHandler<HashSet<Type>> ObjectTypesChanged;

        public HashSet<Type> GetObjectTypesInCollection()
        {
            // Returns a copy, so callers can keep or change it without touching the counts.
            return new HashSet<Type>(_objectTypeMap.Keys);
        }

        public override AnalyticsEventViewModel AddRecycledEvent(AnalyticsEventViewModel ev)
        {
            if (ev.ID == null)
                return null;

            // A known ID is merged into the existing group instead of being added as a separate
            // event.
            if (EventIDMap.TryGetValue(ev.ID, out var groupedEvent))
            {
                // Only a group absorbs the event; any other held event under this ID does not stop
                // the checks below.
                if (groupedEvent is MultiCameraEventViewModel groupEvent)
                {
                    groupEvent.AddEvent(ev);
                    return groupedEvent;
                }
            }

            // Events of this type are returned without being stored.
            if (ev is ClassCountingNotifyEventViewModel)
                return ev;
            
            RemoveExcessCore(MaxCount - 1);

            AddCore(ev);
            return ev;
        }
        
        protected override void RemapTypesOnAdd(AnalyticsEventViewModel ev)
        {
            base.RemapTypesOnAdd(ev);

            var objectType = GetObjectType(ev);

            if (_objectTypeMap.TryGetValue(objectType, out var count))
            {
                _objectTypeMap[objectType] = count + 1;
            }
            else
            {
                _objectTypeMap.Add(objectType, 1);
                RaiseObjectsChanged();
            }
        }

        protected override void RemapTypesOnRemove(AnalyticsEventViewModel ev)
        {
            base.RemapTypesOnRemove(ev);

            var objectType = GetObjectType(ev);

            // An unmapped type reads as count 0, giving newCount -1, so it also takes the removal
            // branch.
            _objectTypeMap.TryGetValue(objectType, out var count);

            int newCount = count - 1;
            // Count 1 drops to 0, so the type is removed and listeners are told; count 3 just
            // becomes 2.
            if (newCount < 1)
            {
                _objectTypeMap.Remove(objectType);
                RaiseObjectsChanged();
            }
            else
                _objectTypeMap[objectType] = newCount;
        }

        public override void ClearEvents()
        {
            base.ClearEvents();

            // Raises only if there were types to drop, so clearing an empty collection stays
            // silent.
            if (_objectTypeMap.Count > 0)
            {
                _objectTypeMap.Clear();
                RaiseObjectsChanged();
            }
        }

        private void RaiseObjectsChanged()
        {
            ObjectTypesChanged?.Invoke(this, new HashSet<Type>(_objectTypeMap.Keys));
        }
    }
}
