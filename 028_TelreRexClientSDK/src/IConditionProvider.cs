/*
 * Holds every known condition in a read-only observable collection, finds one by id, and refreshes
 * the set asynchronously.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TelreRex.Client.SDK.Reports;

namespace TelreRex.Client.SDK;

public interface IConditionProvider
{
    ReadOnlyObservableCollection<ConditionBase> AllConditions { get; }

    ConditionBase FindAnyCondition(Guid id);
    Task UpdateConditions();
}
