/*
 * Carries the object appearances found over a time range and its interval.
 */
namespace TelreRex.Client.SDK.Reports;

public class UniquePersonReportResponse
{
	public DateTime StartTime { get; set; }
	public DateTime EndTime { get; set; }
	public TimeSpan Interval { get; set; }
	public List<ObjectAppearance> Appearances { get; set; }
}
