using System.Collections;

namespace TelreRex.Archive;

/// <summary>
/// The recorded intervals of a channel (or of a whole day), kept sorted; touching or overlapping
/// intervals of the same contents are merged.
/// </summary>
internal sealed class ArchiveRecordsCollection : IReadOnlyCollection<RecordingInterval>
{
	private List<RecordingInterval> _items = new();

	public ArchiveRecordsCollection()
	{
	}

	public ArchiveRecordsCollection(IEnumerable<RecordingInterval> intervals)
	{
		foreach (var interval in intervals)
			AddInterval(interval);
	}

	public int Count => _items.Count;

	public static DateTime Min(DateTime left, DateTime right) => left < right ? left : right;

	public static DateTime Max(DateTime left, DateTime right) => left > right ? left : right;

	/// <summary>
	/// True when the interval added something that was not recorded yet.
	/// </summary>
	public bool AddInterval(RecordingInterval interval)
	{
		if (interval.IsEmpty)
			return false;
		var items = new List<RecordingInterval>(_items) { interval };
		return Replace(items);
	}

	/// <summary>
	/// Takes the interval's contents out of the time it spans; true when anything was removed.
	/// </summary>
	public bool RemoveInterval(RecordingInterval interval)
	{
		var items = new List<RecordingInterval>();
		foreach (var item in _items)
		{
			if (item.EndTime <= interval.BeginTime || item.BeginTime >= interval.EndTime)
			{
				items.Add(item);
				continue;
			}

			items.Add(new RecordingInterval(item.BeginTime, interval.BeginTime, item.Contents));
			items.Add(new RecordingInterval(Max(item.BeginTime, interval.BeginTime), Min(item.EndTime, interval.EndTime), item.Contents & ~interval.Contents));
			items.Add(new RecordingInterval(interval.EndTime, item.EndTime, item.Contents));
		}

		return Replace(items);
	}

	public void Clear() => _items = new List<RecordingInterval>();

	/// <summary>
	/// The intervals within the range, cut to it; without details, one interval from the first
	/// record to the last with all their contents.
	/// </summary>
	public IReadOnlyList<RecordingInterval> GetBetween(TimeRange range, bool withIntervals)
	{
		var result = _items
			.Where(item => item.EndTime > range.Start && item.BeginTime < range.End)
			.Select(item => new RecordingInterval(Max(item.BeginTime, range.Start), Min(item.EndTime, range.End), item.Contents))
			.ToList();
		if (withIntervals || result.Count == 0)
			return result;
		var contents = result.Aggregate(RecordingContent.None, (all, item) => all | item.Contents);
		return new[] { new RecordingInterval(result[0].BeginTime, result[^1].EndTime, contents) };
	}

	public IEnumerator<RecordingInterval> GetEnumerator() => _items.GetEnumerator();

	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

	private bool Replace(List<RecordingInterval> items)
	{
		var merged = new List<RecordingInterval>();
		foreach (var item in items.Where(i => !i.IsEmpty).OrderBy(i => i.BeginTime).ThenBy(i => i.Contents))
		{
			var index = merged.FindLastIndex(m => m.Contents == item.Contents && m.EndTime >= item.BeginTime);
			if (index >= 0)
				merged[index] = new RecordingInterval(merged[index].BeginTime, Max(merged[index].EndTime, item.EndTime), item.Contents);
			else
				merged.Add(item);
		}

		merged.Sort((a, b) => a.BeginTime.CompareTo(b.BeginTime));
		if (merged.SequenceEqual(_items))
			return false;
		_items = merged;
		return true;
	}
}
