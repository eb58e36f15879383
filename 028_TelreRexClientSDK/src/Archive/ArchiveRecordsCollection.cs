using System.Collections;

namespace TelreRex.Client.SDK.Archive;

/// <summary>
/// Record intervals kept in order of their beginning; an interval that touches or overlaps one of
/// the same contents (and with no backup copy) is merged into it.
/// </summary>
public sealed class ArchiveRecordsCollection : IReadOnlyList<RecordInterval>
{
    private readonly List<RecordInterval> _items = new();

    public int Count => _items.Count;

    public RecordInterval this[int index] => _items[index];

    public void AddInterval(RecordInterval interval)
    {
        if (interval.End < interval.Begin)
            return;
        if (interval.BackupChannel == null && interval.RangeOnBackupServer == null)
        {
            // Every mergeable neighbour joins the new one, which may bridge several of them.
            var merged = interval;
            for (var i = _items.Count - 1; i >= 0; i--)
            {
                var item = _items[i];
                if (item.Contents != merged.Contents || item.BackupChannel != null || item.RangeOnBackupServer != null
                    || item.End < merged.Begin || item.Begin > merged.End)
                    continue;
                merged = new RecordInterval(Min(item.Begin, merged.Begin), Max(item.End, merged.End), merged.Contents);
                _items.RemoveAt(i);
            }

            interval = merged;
        }

        var index = _items.FindIndex(item => item.Begin > interval.Begin);
        _items.Insert(index < 0 ? _items.Count : index, interval);
    }

    public IEnumerator<RecordInterval> GetEnumerator() => _items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    private static DateTime Min(DateTime left, DateTime right) => left < right ? left : right;

    private static DateTime Max(DateTime left, DateTime right) => left > right ? left : right;
}
