/*
 * Provides the shared base for enterprise event lists: a read-only observable view over an
 * internal ObservableCollection that derived classes change through Items. It declares the add,
 * remove and trim contract, clamps MaxCount, and makes the reserve hooks no-ops by default.
 * RemoveAndClear and ClearEvents build on the abstract RemoveEvent.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TelreRex.Enterprise.Domain.Shared.EventsHandling;

namespace TelreRex.Client.ViewModels;

public abstract class EnterpriseEventsListCollectionBase : ReadOnlyObservableCollection<EnterpriseEventViewModel>
{
    public abstract void AddEventSeverity(EnterpriseEventViewModel ev);
    public abstract bool RemoveEvent(EnterpriseEventViewModel ev);

    private int _maxCount = int.MaxValue;

    public int MaxCount
    {
        get => _maxCount;
        // Zero or negative values become 0, which leaves no room. The default int.MaxValue sets no
        // practical limit.
        set => _maxCount = value > 0 ? value : 0;
    }

    public abstract void RemoveExcess();
    
    protected EnterpriseEventsListCollectionBase()
        : base(new ObservableCollection<EnterpriseEventViewModel>())
    {
    }

    public virtual void ToReserved(EnterpriseEventViewModel ev) {}
    public virtual void FromReserved(EnterpriseEventViewModel ev) {}

    public virtual EnterpriseEventViewModel GetEventByPredicate(Func<EnterpriseEventViewModel, bool> predicate) =>
        Items.FirstOrDefault(predicate);

    public bool RemoveAndClear(EnterpriseEventViewModel ev)
    {
        // Clear runs only when the derived RemoveEvent reports success, so an event that was not
        // removed keeps its state.
        var success = RemoveEvent(ev);
        if (success)
        {
            ev.Clear();
        }

        return success;
    }

    public virtual void ClearEvents()
    {
        // Derived overrides empty their own storage before calling this method, so the forced
        // collections can reclaim what was released.
        GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        GC.WaitForPendingFinalizers();
        GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
    }
}
