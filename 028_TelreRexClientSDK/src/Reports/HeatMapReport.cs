/*
 * Gathers per-channel heat map reports in an observable list that callers see read-only, with adds
 * and snapshots serialised by one lock, and raises change notice when the search-in-progress flag
 * flips.
 */
using System.Collections.ObjectModel;
using TelreRex.Play.Decoding.HeatMap;

namespace TelreRex.Client.SDK.Reports;

public class HeatMapReport : NotifyObject
{
	public HeatMapReport()
	{
		ChannelReports = new ReadOnlyObservableCollection<HeatMapChannelReport>(_channelReports);
	}
	
	
	
	private bool _isSearchInProgress;
	public bool IsSearchInProgress
	{
		get => _isSearchInProgress;
		set => SetProperty(ref _isSearchInProgress, value);
	}
	
	
	
	
	private readonly ObservableCollection<HeatMapChannelReport> _channelReports = new ObservableCollection<HeatMapChannelReport>();
	private readonly object _syncRoot = new object();
	public ReadOnlyObservableCollection<HeatMapChannelReport> ChannelReports { get; }
	/// <summary>
	/// Copies the list under the lock, so a caller can iterate a stable snapshot while new reports
	/// are still being added.
	/// </summary>
	internal IReadOnlyList<HeatMapChannelReport> GetReportsSyncRoot()
	{
		lock (_syncRoot)
			return ChannelReports.ToList();
	}

	public void AddReport(HeatMapChannelReport channelReport)
	{
		if (channelReport == null)
			throw new ArgumentNullException(nameof(channelReport));
		
		lock (_syncRoot)
		{
			// A report already present, by the collection's equality check, is rejected with an
			// exception instead of being added twice.
			if(ChannelReports.Contains(channelReport))
				throw new ArgumentException("the same heat map report already exists");
			
			_channelReports.Add(channelReport);
		}
	}


	public HeatMapReportRequest InitialReportRequest { get; set; }
}
