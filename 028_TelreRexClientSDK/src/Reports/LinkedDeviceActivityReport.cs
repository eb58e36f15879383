/*
 * Merges the channel reports of several device activity reports into this one, copying current
 * reports, forwarding later additions, and keeping the search flag set while any link searches.
 */
using System.ComponentModel;
using TelreRex.UICommon.Collections;

namespace TelreRex.Client.SDK.Reports;

public class LinkedDeviceActivityReport : DeviceActivityReport
{
	private readonly List<CollectionChangedHandler<DeviceActivityChannelReport>> _channelReportsLinks = new List<CollectionChangedHandler<DeviceActivityChannelReport>>();

	public void AddLink(DeviceActivityReport report)
	{
		if(report.IsSearchInProgress)
			IsSearchInProgress = true;

		// Reports present now are taken from this snapshot and added at the end; only reports
		// added later reach OnAddChannelReports through the handler.
		var initialReports = report.GetReportsSyncRoot();

		var channelReportsChangedHandler = new CollectionChangedHandler<DeviceActivityChannelReport>(
			report.ChannelsReports,
			OnAddChannelReports,
			removed => { });

		// A link enters the list only while its report is searching; if that search starts later,
		// the property handler adds it then.
		if (report.IsSearchInProgress)
			_channelReportsLinks.Add(channelReportsChangedHandler);
		
		PropertyChangedEventHandler onReportPropertyChangedHandler = null;
		onReportPropertyChangedHandler = (sender, e) =>
		{
			var linkedReport = (DeviceActivityReport)sender;
			var linkChangedHandler = channelReportsChangedHandler;

			if (e.PropertyName == nameof(IsSearchInProgress))
			{
				if (linkedReport.IsSearchInProgress)
				{
					if (!_channelReportsLinks.Contains(linkChangedHandler))
						_channelReportsLinks.Add(linkChangedHandler);
					IsSearchInProgress = true;
					return;
				}
					
				// When a linked search ends, the handler unsubscribes itself, drops and disposes
				// the link, and clears this report's flag only once no link remains.
				linkedReport.PropertyChanged -= onReportPropertyChangedHandler;
				_channelReportsLinks.Remove(linkChangedHandler);
				linkChangedHandler.Dispose();

				IsSearchInProgress = _channelReportsLinks.Count != 0;
			}
		};
		
		report.PropertyChanged += onReportPropertyChangedHandler;
		
		foreach (var channelReport in initialReports)
			AddReport(channelReport);
	}

	private void OnAddChannelReports(IEnumerable<DeviceActivityChannelReport> addedChannelReports)
	{
		foreach (var channelReport in addedChannelReports)
			AddReport(channelReport);
	}
}
