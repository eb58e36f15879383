/*
 * Data shapes for a people counter query: a request naming channels, a time range and an interval,
 * and a response holding per channel a list of timestamped in and out counts.
 */
namespace TelreRex.Client.SDK.Reports;

public class MacrosRequest
{
	public int Id { get; init; }
}

public class PeopleCounterChannelReport
{
	public IServerChannel Channel { get; set; }
	public List<HourCount> Result { get; set; }

	public PeopleCounterChannelReport()
	{
		Result = new List<HourCount>();
	}
}

public class PeopleCounterReportResponse
{
	public List<PeopleCounterChannelReport> Results { get; set; }

	public PeopleCounterReportResponse()
	{
		Results = new List<PeopleCounterChannelReport>();
	}
}

public class PeopleCounterReportRequest
{
	public DateTime StartTime { get; set; }
	public DateTime EndTime { get; set; }
	public TimeSpan Interval { get; set; }
	public IReadOnlyList<IServerChannel> Channels { get; set; }
}

/// <summary>
/// Being a struct, a copy of HourCount still points at the same InsOuts object, not a separate
/// counter.
/// </summary>
public struct HourCount
{
	public DateTime Hour { get; set; }
	public InsOutsCounter InsOuts { get; set; }

	public override string ToString()
	{
		return $"{Hour} - {InsOuts}";
	}
}

public class InsOutsCounter
{
	public int Ins { get; set; }
	public int Outs { get; set; }

	public InsOutsCounter(int ins, int outs)
	{
		Ins = ins;
		Outs = outs;
	}

	public override string ToString()
	{
		return $"Ins:{Ins}; Outs:{Outs}";
	}

	/// <summary>
	/// Empty is one shared instance, so every holder that takes it sees the same object.
	/// </summary>
	public static readonly InsOutsCounter Empty = new InsOutsCounter(0, 0);
}
