/*
 * Holds enterprise event view models ordered by descending severity value and then by timestamp in
 * the chosen direction, deduplicated by Id.InternalId through EventIdMap. Reserved events are kept
 * out of the visible Items but still count toward Count and are searched by GetEventByPredicate.
 * When an event is added, lower or equal severity events at the end are evicted first to make
 * room. _lock guards Items and the reserved list; Monitor locks are reentrant, so nested calls
 * such as ToReserved into RemoveEvent do not deadlock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TelreRex.Enterprise.Domain.Shared.EventsHandling;

namespace TelreRex.Client.ViewModels;

public class EnterpriseEventsCollection : EnterpriseEventsListCollectionBase
{
    #region Properties

    private List<EnterpriseEventViewModel> _reservedEvents { get; }
    private object _lock = new();
    private readonly Dictionary<Guid, EnterpriseEventViewModel> EventIdMap = new();
    
    public ListSortDirection ListSortDirection { get; set; } = ListSortDirection.Descending;
    #endregion

    public EnterpriseEventsCollection()
    {
        _reservedEvents = new List<EnterpriseEventViewModel>();
    }

    public override EnterpriseEventViewModel GetEventByPredicate(Func<EnterpriseEventViewModel, bool> predicate)
    {
        lock (_lock)
        {
            return Items.FirstOrDefault(predicate) ?? _reservedEvents.FirstOrDefault(predicate);
        }
    }

    /// <summary>
    /// RemoveEvent also drops the event's ID from EventIdMap, so the same ID can be added to Items
    /// again while this event is reserved.
    /// </summary>
    public override void ToReserved(EnterpriseEventViewModel ev)
    {
        lock (_lock)
        {
            RemoveEvent(ev);
            _reservedEvents.Add(ev);
        }
    }

    public override void FromReserved(EnterpriseEventViewModel ev)
    {
        // Until the removal below, the event is in both Items and the reserved list, so Count
        // includes it twice while room is being made. If the event is not inserted, it still
        // leaves the reserved list and drops out of the collection.
        AddEventSeverity(ev);
        lock (_lock)
        {
            _reservedEvents.Remove(ev);
        }
    }
    
    #region EventsCollection Methods
    /// <summary>
    /// This hides the inherited Count, so code that reaches the collection through a base-class
    /// reference gets only the number of visible Items.
    /// </summary>
    public int Count => Items.Count + _reservedEvents.Count;

    public override void RemoveExcess()
    {
        RemoveLowStateEvents(MaxCount);
    }

    /// <summary>
    /// Removes the last Items entry, which has the lowest severity in this order, until Count is
    /// within maxCount. It stops early when Items is empty, even if reserved events keep Count
    /// above the limit.
    /// </summary>
    private int RemoveLowStateEvents(int maxCount)
    {
        var totalRemoved = 0;
        while (Count > maxCount)
        {
            var eventViewModel = Items.LastOrDefault();

            if (eventViewModel is null)
            {
                return totalRemoved;
            }

            if (RemoveAndClear(eventViewModel))
            {
                totalRemoved++;
            }
        }

        return totalRemoved;
    }
    
    private void RemapTypesOnAdd(EnterpriseEventViewModel ev)
    {
        var id = ev.Id.InternalId;
        EventIdMap.Add(id, ev);
    }

    private void RemapTypesOnRemove(EnterpriseEventViewModel ev)
    {
        var id = ev.Id.InternalId;
        if (!EventIdMap.TryGetValue(id, out var _)) return;
        
        EventIdMap.Remove(id);
    }
    
    public override bool RemoveEvent(EnterpriseEventViewModel ev)
    {
        lock (_lock)
        {
            // The method returns true only when the event was removed from Items, so
            // RemoveAndClear does not Clear an event taken from the reserved list. The ID is
            // unmapped in either case.
            var removed = Items.Remove(ev);
            if (!removed)
            {
                _reservedEvents.Remove(ev);
            }

            RemapTypesOnRemove(ev);
            return removed;
        }
    }

    /// <summary>
    /// Evicts from the end, taking the last item whose severity is at or below the given severity,
    /// and returns once no such item remains. Higher-severity events are never evicted for a lower
    /// one.
    /// </summary>
    private void RemoveLowPriorityEvent(int maxCount, HandlingEventSeverity severity)
    {
        while (Count > maxCount)
        {
            var eventViewModel = Items.LastOrDefault((x => x.Severity <= severity));

            if (eventViewModel is null)
            {
                return;
            }

            RemoveAndClear(eventViewModel);
        }
    }

    public override void AddEventSeverity(EnterpriseEventViewModel ev)
    {
        if (ev is null)
        {
            return;
        }

        if (!CanAdd(ev))
        {
            return;
        }

        // Runs outside the lock and tries to bring Count down to MaxCount - 1, leaving room for
        // one event. If MaxCount is 0, the target is -1, so every eligible item is removed.
        RemoveLowPriorityEvent(MaxCount - 1, ev.Severity);
        
        lock (_lock)
        {
            // Checked again under the lock because another caller may have added the same ID
            // during the eviction above.
            if (!CanAdd(ev))
            {
                return;
            }

            var indexToInsert = GetIndexToInsertEvent(ev);
            // When the eviction could not free room, the computed position can be at or past
            // MaxCount, and the event is dropped.
            if (indexToInsert < MaxCount)
            {
                Items.Insert(indexToInsert, ev);
                RemapTypesOnAdd(ev);
            }
        }
    }

    
    /// <summary>
    /// Skips items with a higher severity value, stops before the first lower one, and among equal
    /// severities stops at the first item not newer (descending) or not older (ascending). For
    /// severities [3,2(t10),2(t5),1], descending, a new 2 at t7 passes index 0 and index 1 and
    /// stops at index 2.
    /// </summary>
    private int GetIndexToInsertEvent(EnterpriseEventViewModel ev)
    {
        int index = 0;
        while (index < Items.Count)
        {
            if (Items[index].Severity <= ev.Severity)
            {
                if (Items[index].Severity != ev.Severity)
                {
                    break;
                }
                
                if (ListSortDirection == ListSortDirection.Ascending)
                {
                    if (Items[index].Timestamp >= ev.Timestamp)
                    {
                        break;
                    }
                }
                else
                {
                    if (Items[index].Timestamp <= ev.Timestamp)
                    {
                        break;
                    }
                }
            }
            index++;
        }
        return index;
    }

    private bool CanAdd(EnterpriseEventViewModel ev)
    {
        return !EventIdMap.ContainsKey(ev.Id.InternalId);
    }

    protected Type GetEventType(EnterpriseEventViewModel ev) => ev.Event.GetType();
    #endregion

    /// <summary>
    /// Reserved events are not cleared here, so Count can stay above zero afterwards.
    /// </summary>
    public override void ClearEvents()
    {
        Items.Clear();
        if (EventIdMap.Count > 0)
        {
            EventIdMap.Clear();
        }
        base.ClearEvents();
    }
}
