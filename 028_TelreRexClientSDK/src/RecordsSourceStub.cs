/*
 * Records source that never has any records. A single shared instance is reachable only through
 * Instance, because the constructor is private. Every query answers with an empty result: snapshot
 * and point queries return already-completed tasks, and the observable query wraps an empty
 * interval array for the requested range. Dispose does nothing, so the shared instance keeps
 * working after any caller disposes it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK.Archive;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.UICommon.Collections;

namespace TelreRex.Client.SDK
{
    /// <summary>
    /// Stub
    /// </summary>
    public sealed class RecordsSourceStub : IRecordsSource
    {
        public static IRecordsSource Instance { get; } = new RecordsSourceStub();

        private readonly ErrorsContainer _errors = new ErrorsContainer();

        public IDiagnostic Diagnostic => _errors;
        /// <summary>
        /// Has no setter and is never assigned, so it is always false.
        /// </summary>
        public bool IsConnected { get; }
        /// <summary>
        /// An empty collection that this class never adds to.
        /// </summary>
        public IReadOnlyObservableCollection<DateTime> Days { get; } = new StandartReadOnlyObservableCollection<DateTime>(new AdvancedObservableCollection<DateTime>());
        private RecordsSourceStub()
        {

        }

        public IStorageRecords GetRecordsObservable(TimeRange range)
        {
            return new StorageRecords(range, Array.Empty<RecordInterval>());
        }

        public Task<IReadOnlyList<RecordInterval>> GetRecordsSnapshotAsync(TimeRange range, CancellationToken cancellationToken)
        {
            return Task.FromResult<IReadOnlyList<RecordInterval>>(Array.Empty<RecordInterval>());
        }

        public Task<bool> HasRecordsAtAsync(DateTime time, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        public void Dispose()
        {
            
        }
    }
}
