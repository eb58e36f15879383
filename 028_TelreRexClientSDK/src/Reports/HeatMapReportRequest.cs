/*
 * Describes a heat map search: channels, date range, daily time window, weekdays and period.
 */
using TelreRex.UICommon;

namespace TelreRex.Client.SDK.Reports;

public class HeatMapReportRequest
{
	public List<IServerChannel> Channels { get; set; }
	public DateTime StartDate { get; set; }
	public DateTime EndDate { get; set; }
	public TimeSpan StartTimeOfDaty { get; set; }
	public TimeSpan EndTimeOfDaty { get; set; }
	public DaysOfWeek DaysOfWeek { get; set; }
	public TimeSpan Period { get; set; }

	/// <summary>
	/// Value fields are copied, but Channels is the same list instance, so changing that list shows
	/// in both requests.
	/// </summary>
	public HeatMapReportRequest Clone()
	{
		return new HeatMapReportRequest()
		{
			Channels = Channels,
			EndDate = EndDate,
			StartDate = StartDate,
			DaysOfWeek = DaysOfWeek,
			EndTimeOfDaty = EndTimeOfDaty,
			Period = Period,
			StartTimeOfDaty = StartTimeOfDaty,
		};
	}
}
