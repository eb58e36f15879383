/*
 * Merges the channel reports of several heat map reports into this one, copying each linked
 * report's current reports and forwarding later additions, while keeping this report's search flag
 * set as long as any link is still searching.
 */
using System.ComponentModel;
using TelreRex.UICommon.Collections;

namespace TelreRex.Client.SDK.Reports;

public class LinkedHeatMapReport : HeatMapReport
{
	private readonly List<CollectionChangedHandler<HeatMapChannelReport>> _channelReportsLinks = new List<CollectionChangedHandler<HeatMapChannelReport>>();

	public void AddLink(HeatMapReport report)
	{
		if(report.IsSearchInProgress)
			IsSearchInProgress = true;

		var initialReports = report.GetReportsSyncRoot();

		var channelReportsChangedHandler = new CollectionChangedHandler<HeatMapChannelReport>(
			report.ChannelReports,
			OnAddChannelReports,
			OnRemoveChannelReports);

		// Every link starts in the list and leaves it only when the property handler below sees
		// its report's search finished.
		_channelReportsLinks.Add(channelReportsChangedHandler);
		
		PropertyChangedEventHandler onReportPropertyChangedHandler = null;
		onReportPropertyChangedHandler = (sender, e) =>
		{
			var linkedReport = (HeatMapReport)sender;
			var linkChangedHandler = channelReportsChangedHandler;

			if (e.PropertyName == nameof(IsSearchInProgress))
			{
				if (linkedReport.IsSearchInProgress)
				{
					IsSearchInProgress = true;
					return;
				}
					
				// The handler removes itself, so a finished link is torn down once; the flag
				// clears only with the last link gone, e.g. two links with one finished leave a
				// count of 1 and the flag true.
				linkedReport.PropertyChanged -= onReportPropertyChangedHandler;
				_channelReportsLinks.Remove(linkChangedHandler);
				linkChangedHandler.Dispose();

				IsSearchInProgress = _channelReportsLinks.Count != 0;
			}
		};
		
		report.PropertyChanged += onReportPropertyChangedHandler;

		// A report that has already finished searching raises no further change, so release its link now.
		if (!report.IsSearchInProgress)
			onReportPropertyChangedHandler(report, new PropertyChangedEventArgs(nameof(IsSearchInProgress)));
		
		foreach (var channelReport in initialReports)
			AddReport(channelReport);
	}

	private void OnAddChannelReports(IEnumerable<HeatMapChannelReport> addedChannelReports)
	{
		foreach (var channelReport in addedChannelReports)
			AddReport(channelReport);
	}

	private void OnRemoveChannelReports(IEnumerable<HeatMapChannelReport> removedChannelReports)
	{
		// Removed reports stay in the linked report.
	}
}
