/*
 * Acts as a generic capacity-limited, read-only observable collection that counts its items by
 * event type. Derived classes mutate the protected Items, supply GetEventType and GetObjectType,
 * and may filter through CanAddEvent or reorder through AddItem. _eventTypeMap holds the per-type
 * counts, and TypesChanged fires with a snapshot of the types whenever a type first appears or its
 * last item leaves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TelreRex.Client.ViewModels
{
    public abstract class EventsCollection<TEvent> : ReadOnlyObservableCollection<TEvent>
    {
        public event EventHandler<HashSet<Type>> TypesChanged;

        public int MaxCount
        {
            get => _maxCount;
            set => _maxCount = value > 0 ? value : 0;
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the map's keys.
        /// </summary>
        public HashSet<Type> GetTypesInCollection() => new(_eventTypeMap.Keys);

        protected EventsCollection()
            : base(new ObservableCollection<TEvent>())
        {
        }

        #region Adding

        /// <summary>
        /// An event is rejected only when Items.Count has reached MaxCount, and a MaxCount of 0
        /// rejects every event. The method returns true even when CanAddEvent filters the event
        /// out.
        /// </summary>
        public bool AddEvent(TEvent ev)
        {
            if (Items.Count < MaxCount)
            {
                AddCore(ev);
                return true;
            }
            else
            {
                return false;
            }
        }

        protected virtual bool CanAddEvent(TEvent ev) => true;

        /// <summary>
        /// The type count is raised only when CanAddEvent accepts the event.
        /// </summary>
        protected void AddCore(TEvent ev)
        {
            // Evaluated before AddItem because a deduplicating CanAddEvent, such as the ID check
            // in AnalyticsEventsCollection, returns false once the item is already in Items.
            bool canAdd = CanAddEvent(ev);
            AddItem(ev);
            if (canAdd)
            {
                RemapTypesOnAdd(ev);
            }
        }

        protected virtual void AddItem(TEvent ev)
        {
            if (CanAddEvent(ev))
            {
                Items.Add(ev);
            }
        }

        #endregion

        #region Removing

        public virtual bool RemoveEvent(TEvent ev)
        {
            bool success = Items.Remove(ev);
            // Type counts change only when the item was actually present.
            if (success)
            {
                RemapTypesOnRemove(ev);
            }

            return success;
        }

        public virtual void ClearEvents()
        {
            Items.Clear();
            // TypesChanged is raised only if there were types to clear.
            if (_eventTypeMap.Count > 0)
            {
                _eventTypeMap.Clear();
                RaiseTypesChanged();
            }
        }

        #endregion

        #region Types

        protected virtual void RemapTypesOnAdd(TEvent ev)
        {
            Type type = GetEventType(ev);

            if (_eventTypeMap.TryGetValue(type, out int count))
            {
                _eventTypeMap[type] = count + 1;
            }
            else
            {
                _eventTypeMap.Add(type, 1);
                RaiseTypesChanged();
            }
        }

        protected virtual void RemapTypesOnRemove(TEvent ev)
        {
            Type type = GetEventType(ev);

            // A type missing from the map gives count 0, so newCount is -1 and TypesChanged is
            // still raised. A count of 2 becomes 1 silently, while a count of 1 removes the type
            // and raises the event.
            _eventTypeMap.TryGetValue(type, out int count);
            int newCount = count - 1;
            if (newCount < 1)
            {
                _eventTypeMap.Remove(type);
                RaiseTypesChanged();
            }
            else
            {
                _eventTypeMap[type] = newCount;
            }
        }

        private void RaiseTypesChanged()
        {
            // Handlers receive a copy of the keys, not the live map.
            TypesChanged?.Invoke(this, new HashSet<Type>(_eventTypeMap.Keys));
        }

        protected abstract Type GetEventType(TEvent ev);

        protected abstract Type GetObjectType(TEvent ev);

        private int _maxCount = int.MaxValue;

        private readonly Dictionary<Type, int> _eventTypeMap = new Dictionary<Type, int>();

        #endregion
    }
}
