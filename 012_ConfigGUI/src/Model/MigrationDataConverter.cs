/*
 * Maps migration data from the SDK types to the GUI model types through Convert extension methods:
 * status, summary, in-progress info, report and failed objects. Each object converter returns null
 * for null input and converts the status through the enum mapping. That mapping renames
 * CompletedWithErrors to Failed and throws ArgumentOutOfRangeException for any value it does not
 * list. The report converter turns missing counts into zero and hands its failed-object list to
 * the list converter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Model;

public static class MigrationDataConverter
{
    public static MigrationStatus Convert(this TelreRex.Analytics.SDK.MigrationStatus status)
    {
        // Every SDK status maps to the model status of the same name, except CompletedWithErrors,
        // which becomes Failed.
        return status switch
        {
            TelreRex.Analytics.SDK.MigrationStatus.NotAvailable => MigrationStatus.NotAvailable,
            TelreRex.Analytics.SDK.MigrationStatus.NotStarted => MigrationStatus.NotStarted,
            TelreRex.Analytics.SDK.MigrationStatus.InProgress => MigrationStatus.InProgress,
            TelreRex.Analytics.SDK.MigrationStatus.Completed => MigrationStatus.Completed,
            TelreRex.Analytics.SDK.MigrationStatus.Cancelled => MigrationStatus.Cancelled,
            TelreRex.Analytics.SDK.MigrationStatus.CompletedWithErrors => MigrationStatus.Failed,
            TelreRex.Analytics.SDK.MigrationStatus.Scheduled => MigrationStatus.Scheduled,
            _ => throw new ArgumentOutOfRangeException(nameof(status), status, null)
        };
    }

    /// <summary>
    /// Convert 
    /// </summary>
    public static MigrationData? Convert(this TelreRex.Analytics.SDK.MigrationData? data)
    {
        if (data is null) return null;
        return new MigrationData
        {
            Id = data.Id,
            IsAvailable = data.IsAvailable,
            Status = data.Status.Convert(),
            Description = data.Description,
            LastUpdate = data.LastUpdate
        };
    }

    /// <summary>
    /// Convert 
    /// </summary>
    public static MigrationDataInfo? Convert(this TelreRex.Analytics.SDK.MigrationDataInfo? data)
    {
        if (data is null) return null;
        return new MigrationDataInfo
        {
            Id = data.Id,
            Status = data.Status.Convert(),
            Description = data.Description,
            Progress = data.Progress,
            FailedObjectsCount = data.FailedObjectsCount,
            SuccessfulObjectsCount = data.SuccessfulObjectsCount,
            TotalObjectsCount = data.TotalObjectsCount
        };
    }

    /// <summary>
    /// Convert 
    /// </summary>
    public static MigrationDataReport? Convert([CanBeNull] this TelreRex.Analytics.SDK.MigrationDataReport? data)
    {
        if (data is null) return null;
        return new MigrationDataReport
        {
            Id = data.Id,
            Status = data.Status.Convert(),
            LastUpdate = data.LastUpdate,
            FailedObjectsCount = data.FailedObjectsCount.GetValueOrDefault(),
            SuccessfulObjectsCount = data.SuccessfulObjectsCount.GetValueOrDefault(),
            TotalObjectsCount = data.TotalObjectsCount.GetValueOrDefault(),
            FailedObjects = data.FailedObjects.Convert(),
        };
    }

    /// <summary>
    /// Convert 
    /// </summary>
    public static List<MigrationFailedObject> Convert(this IReadOnlyList<TelreRex.Analytics.SDK.MigrationFailedObject>? data)
    {
        // A null list gives a new empty list, so a converted report always has a non-null
        // FailedObjects.
        if (data is null) return Array.Empty<MigrationFailedObject>().ToList();

        var items = new List<MigrationFailedObject>();
        // The result is grouped by type: all face failures first, then all person failures, each
        // in source order. Example: [P1, F1, P2] becomes [F1, P1, P2]. Elements of any other SDK
        // subtype are dropped, and ObjectType comes from the model constructors.
        items.AddRange(
            data.OfType<TelreRex.Analytics.SDK.FaceObjectMigrationFailed>().Select(x => new FaceObjectMigrationFailed
            {
                Id = x.Id,
                FaceObjectId = x.FaceObjectId,
            }));
        items.AddRange(
            data.OfType<TelreRex.Analytics.SDK.PersonObjectMigrationFailed>().Select(x => new PersonObjectMigrationFailed
            {
                Id = x.Id,
                PersonObjectId = x.PersonObjectId,
            }));
        return items;
    }
}
