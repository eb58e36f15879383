/*
 * Keeps enterprise history events ordered only by timestamp, descending by default, and
 * deduplicated by Id.InternalId. When room is needed, it evicts from the end but never removes
 * events whose state is Captured or Processing. Unlike the live collection, it takes no lock and
 * has no reserved list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TelreRex.Client.ViewModels;

public class EnterpriseHistoryEventsCollection : EnterpriseEventsListCollectionBase
{
    #region Properties

    /// <summary>
    /// Builds a new array on every access, including once for each CanRemove call during eviction.
    /// </summary>
    protected StateOfAcceptEvent[] NotRemovableSeverityList =>
        new[] { StateOfAcceptEvent.Captured, StateOfAcceptEvent.Processing };

    private readonly Dictionary<Guid, EnterpriseEventViewModel> EventIdMap = new();
    public ListSortDirection ListSortDirection { get; set; } = ListSortDirection.Descending;
    
    #endregion

    public EnterpriseHistoryEventsCollection()
    {
    }

    #region EventsCollection

    public override void RemoveExcess()
    {
        RemoveLowStateEvents(MaxCount);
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
        // The ID is unmapped even when Items did not contain the event.
        var success = Items.Remove(ev);
        RemapTypesOnRemove(ev);
        return success;
    }

    private int RemoveLowStateEvents(int maxCount)
    {
        var totalRemoved = 0;
        while (Count > maxCount)
        {
            // Picks the last removable item. When only Captured or Processing events remain, the
            // method returns with Count still above maxCount.
            var eventViewModel = Items.LastOrDefault(CanRemove);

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

        // Trims to MaxCount - 1 so that one slot is free before the new event is placed.
        RemoveLowStateEvents(MaxCount - 1);
        
        var indexToInsert = GetIndexToInsertEvent(ev);
        // An event whose position falls at or past MaxCount is dropped without being mapped.
        if (indexToInsert < MaxCount)
        {
            Items.Insert(indexToInsert, ev);
            RemapTypesOnAdd(ev);
        }
    }

    private bool CanAdd(EnterpriseEventViewModel ev)
    {
        return !EventIdMap.ContainsKey(ev.Id.InternalId);
    }
    
    private bool CanRemove(EnterpriseEventViewModel ev)
    {
        return !NotRemovableSeverityList.Contains(ev.State);
    }
        
    protected Type GetEventType(EnterpriseEventViewModel ev) => ev.Event.GetType();
    
    /// <summary>
    /// Stops at the first item not newer (descending) or not older (ascending), so a new event goes
    /// ahead of existing ones with an equal timestamp. For [10,8,5], descending, a new 8 stops at
    /// index 1. For [5,8,10], ascending, a new 8 also stops at index 1.
    /// </summary>
    protected int GetIndexToInsertEvent(EnterpriseEventViewModel ev)
    {
        int index = 0;
        while (index < Items.Count)
        {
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

            index++;
        }
        return index;
    }
    #endregion
}
