/*
 * Archive record source: connection state, diagnostics, and an observable collection of days. It
 * offers a live record view for a time range, a one-off snapshot of intervals, and a check for
 * records at a given moment.
 */
using System;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.UICommon.Collections;

namespace TelreRex.Client.SDK;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

public interface IRecordsSource : IDisposable
{
    bool IsConnected { get; }
    IDiagnostic Diagnostic { get; }

    IReadOnlyObservableCollection<DateTime> Days { get; }

    /// <summary>
    /// The returned view is observable and disposable, unlike the snapshot list below.
    /// </summary>
    IStorageRecords GetRecordsObservable(TimeRange range);
    Task<IReadOnlyList<RecordInterval>> GetRecordsSnapshotAsync(TimeRange range, CancellationToken cancellationToken);
    Task<bool> HasRecordsAtAsync(DateTime time, CancellationToken cancellationToken);
}
