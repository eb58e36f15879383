using System.Collections.Specialized;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.UICommon.Collections;

namespace TelreRex.Client.SDK.Archive
{
    /// <summary>
    /// Merges several records sources into one view. Errors and days are rebuilt from all sources
    /// after each add, remove or change.
    /// </summary>
    public class SummarizedRecordsSource : RecordsSourceBase<CompositeErrorsHolder>
    {
        private protected readonly AdvancedObservableCollection<IRecordsSource> _sources = new();

        public SummarizedRecordsSource(ErrorsContainer errorsContainer)
            : base(errorsContainer, new CompositeErrorsHolder(errorsContainer))
        {
        }

        /// <summary>
        /// Detaches from every source but does not dispose them. The channel subclass disposes them
        /// itself.
        /// </summary>
        public override void Dispose()
        {
            lock (_sources.SyncRoot)
            {
                foreach (var source in _sources)
                {
                    source.Days.CollectionChanged -= DaysOnCollectionChanged;
                    source.Diagnostic.ErrorsChanged -= DiagnosticOnErrorsChanged;
                }
                _sources.Clear();
            }

            base.Dispose();
        }

        public void Add(IRecordsSource serverRecordsSource)
        {
            lock (_sources.SyncRoot)
            {
                // No duplicate check: adding a source twice lists it twice and attaches its
                // handlers twice.
                _sources.Add(serverRecordsSource);
            }

            serverRecordsSource.Diagnostic.ErrorsChanged += DiagnosticOnErrorsChanged;
            serverRecordsSource.Days.CollectionChanged += DaysOnCollectionChanged;

            UpdateErrors();
            UpdateDays();
        }

        public void Remove(IRecordsSource serverRecordsSource)
        {
            // Handlers are detached first, so the removed source can no longer trigger a refresh.
            serverRecordsSource.Days.CollectionChanged -= DaysOnCollectionChanged;
            serverRecordsSource.Diagnostic.ErrorsChanged -= DiagnosticOnErrorsChanged;
            lock (_sources.SyncRoot)
            {
                _sources.Remove(serverRecordsSource);
            }

            UpdateErrors();
            UpdateDays();
        }

        private protected void DaysOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            UpdateDays();
        }

        protected override bool TryGetRecordsSnapshot(TimeRange range, out IReadOnlyList<RecordInterval> records)
        {
            // The collection only exists to take a snapshot and is disposed right after, so this
            // always succeeds.
            using (StorageRecordsBase observableCollection = CreateObservableCollection(range))
            {
                records = observableCollection.GetSnapshot();
                return true;
            }   
        }

        protected override bool TryGetDaysListSnapshot(out IReadOnlyList<DateTime> days)
        {
            lock (_sources.SyncRoot)
            {
                // Days are concatenated, not deduplicated. A day held by two sources appears
                // twice.
                days = _sources.SelectMany(source => source.Days.GetSnapshot()).ToList();
                return true;
            }
        }

        protected override async Task<IReadOnlyList<RecordInterval>> GetRecordsAsync(TimeRange range, bool detailed, CancellationToken cancellationToken)
        {
            IReadOnlyList<IRecordsSource> sourcesSnapshot;
            lock (_sources.SyncRoot)
            {
                // Copied under the lock so the awaits below run without holding it. Sources added
                // or removed meanwhile are not part of this result.
                sourcesSnapshot = _sources.ToList();
            }

            var result = new ArchiveRecordsCollection();
            foreach (var source in sourcesSnapshot)
            {
                // Checked between sources. A cancel discards whatever the earlier sources
                // returned.
                cancellationToken.ThrowIfCancellationRequested();            
                var records = await source.GetRecordsSnapshotAsync(range, cancellationToken).ConfigureAwait(false);
                foreach (var record in records)
                {
                    result.AddInterval(record);
                }
            }

            return result;
        }

        protected override StorageRecordsBase CreateObservableCollection(TimeRange range)
        {
            lock (_sources.SyncRoot)
            {
                return new SummarizedStorageRecords(range, new StandartReadOnlyObservableCollection<IRecordsSource>(_sources));
            }
        }

        private protected void DiagnosticOnErrorsChanged(object sender, DiagnosticArgs diagnosticArgs)
        {
            UpdateErrors();
        }

        private void UpdateErrors()
        {
            IReadOnlyList<IErrorDescriptor> errors;

            lock (_sources.SyncRoot)
            {
                // Errors are gathered under the lock, but SetErrors runs outside it.
                errors = _sources.SelectMany(source => source.Diagnostic.Errors).ToList();
            }

            Errors.SetErrors(errors);
        }
    }
}
