using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Archive;
using TelreRex.UICommon.Collections;

namespace TelreRex.Client.Models;

/// <summary>
/// Merges several records sources into one archive view; days, errors and records are the union
/// over all added sources.
/// </summary>
public class SummarizedRecordsSource : RecordsSourceBase<CompositeErrorsHolder>
{
	/// <summary>
	/// Guarded by its SyncRoot; event handlers and snapshots read it from other threads.
	/// </summary>
	private readonly AdvancedObservableCollection<IRecordsSource> _sources = new(null);

	public SummarizedRecordsSource(ErrorsContainer errorsContainer)
		: base(errorsContainer, new CompositeErrorsHolder(errorsContainer))
	{
	}

	public override void Dispose()
	{
		// Unsubscribe under the lock so no source is added or removed while handlers are detached.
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
		// Subscribe after adding, so an event raised by the new source already sees it in the
		// list.
		lock (_sources.SyncRoot)
			_sources.Add(serverRecordsSource);

		serverRecordsSource.Diagnostic.ErrorsChanged += DiagnosticOnErrorsChanged;
		serverRecordsSource.Days.CollectionChanged += DaysOnCollectionChanged;

		UpdateErrors();
		UpdateDays();
	}

	public void Remove(IRecordsSource serverRecordsSource)
	{
		// Unsubscribe before removing so no late event rebuilds state from a source that is
		// leaving.
		serverRecordsSource.Days.CollectionChanged -= DaysOnCollectionChanged;
		serverRecordsSource.Diagnostic.ErrorsChanged -= DiagnosticOnErrorsChanged;

		lock (_sources.SyncRoot)
			_sources.Remove(serverRecordsSource);

		UpdateErrors();
		UpdateDays();
	}

	private void DaysOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs args)
	{
		UpdateDays();
	}

	protected override bool TryGetRecordsSnapshot(RecordsRange range, out IReadOnlyList<RecordInterval> records)
	{
		// Builds a temporary merged collection only to copy its contents; it is disposed right
		// after.
		using var ourCollection = CreateObservableCollection(range);
		records = ourCollection.GetSnapshot();
		return true;
	}

	protected override bool TryGetDaysListSnapshot(out IReadOnlyList<DateTime> days)
	{
		lock (_sources.SyncRoot)
		{
			// Days from different servers are concatenated as they are; the same day can appear
			// more than once.
			days = _sources.SelectMany(source => source.Days.GetSnapshot()).ToList();
		}

		return true;
	}

	protected override async Task<IReadOnlyList<RecordInterval>> GetRecordsAsync(RecordsRange range, bool detailed, CancellationToken cancellationToken)
	{
		IReadOnlyList<IRecordsSource> sources;

		lock (_sources.SyncRoot)
		{
			// Copy the list so the awaits below run without holding the lock and survive
			// concurrent Add or Remove.
			sources = _sources.ToList();
		}

		// The collection merges intervals as they are added, so overlapping records from several
		// servers combine.
		var result = new ArchiveRecordsCollection();
		foreach (var source in sources)
		{
			cancellationToken.ThrowIfCancellationRequested();

			var range1 = range;
			var records =
				await source.GetRecordsSnapshotAsync(range1, cancellationToken)
					.ConfigureAwait(false);

			foreach (var record in records)
			{
				result.AddInterval(record);
			}
		}

		return result;
	}

	protected override StorageRecordsBase CreateObservableCollection(RecordsRange range)
	{
		lock (_sources.SyncRoot)
		{
			// The wrapper is a read-only view over the live list, so the new collection follows
			// later additions and removals.
			return new SummarizedStorageRecords(range, new StandartReadOnlyObservableCollection<IRecordsSource>(_sources));
		}
	}

	private void DiagnosticOnErrorsChanged(object? sender, DiagnosticArgs diagnosticArgs)
	{
		UpdateErrors();
	}

	private void UpdateErrors()
	{
		IReadOnlyList<IErrorDescriptor> errors;

		lock (_sources.SyncRoot)
		{
			// Errors are gathered under the lock, but set outside it so listeners never run while
			// the lock is held.
			errors = _sources.SelectMany(source => source.Diagnostic.Errors).ToList();
		}

		Errors.SetErrors(errors);
	}
}
