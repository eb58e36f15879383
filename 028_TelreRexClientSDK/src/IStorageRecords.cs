
/*
 * Observable record view for a time range: the sources that contribute checks, the grouped checks
 * and the sorted interval list. It raises collection changes and is disposable.
 */
namespace TelreRex.Client.SDK;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.UICommon.Collections;

public interface IStorageRecords: INotifyCollectionChanged, IDisposable
{
    IReadOnlyList<ChecksContributor> Sources { get; }
    IReadOnlyObservableCollection<RecordChecksGroup> Groups { get; }
    /// <summary>
    /// The record intervals in order, following their changes (what a timeline draws).
    /// </summary>
    ISortedReadOnlyObservableCollection<RecordInterval> Records { get; }
}

/// <summary>
/// Names a type that contributes checks, together with a text description.
/// </summary>
public sealed class ChecksContributor
{
    public Type Owner { get; }
    public string Description { get; }

    /// <summary>
    /// Stores both arguments as given, without checks.
    /// </summary>
    public ChecksContributor(Type owner, string description)
    {
        Owner = owner;
        Description = description;
    }
}
