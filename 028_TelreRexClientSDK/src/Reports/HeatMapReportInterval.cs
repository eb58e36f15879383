/*
 * Holds one time slice of a heat map result, with its data and bounds fixed by the constructor and
 * two flags that callers may set later.
 */
using TelreRex.Play.Decoding.HeatMap;
namespace TelreRex.Client.SDK.Reports;

public class HeatMapReportInterval : NotifyObject
{
	private HeatMapData _heatMapData;
	
	
	
	public HeatMapData Data
	{
		get => _heatMapData;
		private set => SetProperty(ref _heatMapData, value);
	}
	
	
	private DateTime _startDateTime;

	public DateTime StartDateTime
	{
		get => _startDateTime;
		private set => SetProperty(ref _startDateTime, value);
	}
	
	
	
	private DateTime _endDateTime;
	public DateTime EndDateTime
	{
		get => _endDateTime;
		private set => SetProperty(ref _endDateTime, value);
	}

	public bool IsIgnoreByRequest { get; set; }

	public bool IsNoData { get; set; }



	public HeatMapReportInterval(DateTime startDateTime, DateTime endDateTime, HeatMapData? data = null)
	{
		// Data may be null, the default, for an interval that has no result; the private setters
		// mean these three change only here.
		Data = data;
		StartDateTime = startDateTime;
		EndDateTime = endDateTime;
	}
}
