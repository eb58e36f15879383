/*
 * Types for a visitor statistics query: the request filters by channels, time range, interval, age
 * ranges, genders and excluded groups, and each channel's result is a list of per-interval counts
 * with breakdowns by gender, age and emotion.
 */
namespace TelreRex.Client.SDK.Reports;

public class VisitorsChannelReport
{
	public IServerChannel Channel { get; set; }
	public bool IsEstimate { get; set; }
	public IReadOnlyList<StatsPerInterval> Result { get; set; } = new List<StatsPerInterval>();
}

public class VisitorsReportRequest
{
	public DateTime StartTime { get; set; }
	public DateTime EndTime { get; set; }
	public TimeSpan Interval { get; set; }
	public AgeRange[] AgeRanges { get; set; }
	public Gender[] Genders { get; set; }
	public bool Detail { get; set; }
	public IReadOnlyList<IServerChannel> Channels { get; set; }

	public string[] ExcludeGroups { get; set; }
}

public class AgeRange
{
	public int? StartAge { get; }
	public int? EndAge { get; }

	/// <summary>
	/// Either bound may be null; AgeRange has no equality override, so as a dictionary key it
	/// matches only the same instance.
	/// </summary>
	public AgeRange(int? startAge, int? endAge)
	{
		StartAge = startAge;
		EndAge = endAge;
	}
}

public class StatsPerInterval : NotifyObject
{
	public DateTime Time { get; set; }
	public TimeSpan Interval { get; set; }

	private int _totalCount;

	/// <summary>
	/// Only the two counts raise change notice; the other properties change without notifying.
	/// </summary>
	public int TotalCount
	{
		get => _totalCount;
		set => SetProperty(ref _totalCount, value);
	}

	private int _uniqueCount;
	public int UniqueCount
	{
		get => _uniqueCount;
		set => SetProperty(ref _uniqueCount, value);
	}

	public Dictionary<Gender, int> GendersDictionary { get; set; }
	public Dictionary<AgeRange, int> AgesDictionary { get; set; }
	public Dictionary<Emotion, int> EmotionsDictionary { get; set; }
}
