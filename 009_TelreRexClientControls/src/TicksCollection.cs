/*
 * Computes tick times for a date range. The constructor builds a baseline list with FillTicks,
 * using a step taken from the sorted DiffsAndOddRules keys that yields at least about five ticks.
 * From that list it derives the date and time format flags and the step that IsOdd uses.
 * Enumeration, Count and the indexer all expose that baseline list. GetTicks separately generates
 * label candidates from Priorities, ordered from coarsest to finest alignment, for callers that
 * need a bounded number of labels.
 */
using System.Collections;

namespace TelreRex.Client.Controls;

public class TicksCollection : IReadOnlyList<DateTime>
{
    public (DateTime from, DateTime to) Range { get; }
    public bool LongDatePatternDesired { get; }
    public bool LongTimePatternDesired { get; }

    private readonly IReadOnlyList<DateTime> _ticks;

    /// <summary>
    /// Maps a tick step to a predicate. IsOdd applies the predicate that matches this collection's
    /// step. For example, with a 1 s step, 10:00:03 gives 3 % 2 != 0, so it is odd.
    /// </summary>
    private static readonly Dictionary<TimeSpan, Func<DateTime, bool>> DiffsAndOddRules = new()
    {
        // 100 ms => 1 ms every 200
        {
            TimeSpan.FromMilliseconds(100),
            dt => (dt.Millisecond % 200) != 0
        },
        // 500 ms => 1 ms every 1000
        {
            TimeSpan.FromMilliseconds(500),
            dt => dt.Millisecond != 0
        },
        // 1 sec => 1 sec every 2
        {
            TimeSpan.FromSeconds(1),
            dt => (dt.Second % 2) != 0
        },
        // 5 sec => 1 sec every 10
        {
            TimeSpan.FromSeconds(5),
            dt => (dt.Second % 10) != 0
        },
        // 10 sec => 1 sec every 20
        {
            TimeSpan.FromSeconds(10),
            dt => (dt.Second % 20) != 0
        },
        // 30 sec => 1 sec every 60
        {
            TimeSpan.FromSeconds(30),
            dt => dt.Second != 0
        },
        // 1 min => 1 min every 2
        {
            TimeSpan.FromMinutes(1),
            dt => (dt.Minute % 2) != 0
        },
        // 5 min => 1 min every 10
        {
            TimeSpan.FromMinutes(5),
            dt => (dt.Minute % 10) != 0
        },
        // 10 min => 1 min every 20
        {
            TimeSpan.FromMinutes(10),
            dt => (dt.Minute % 20) != 0
        },
        // 30 min => 1 min every 60
        {
            TimeSpan.FromMinutes(30),
            dt => dt.Minute != 0
        },
        // 1 hour => 1 hour every 2
        {
            TimeSpan.FromHours(1),
            dt => (dt.Hour % 2) != 0
        },
        // 2 hour => 1 hour every 4
        {
            TimeSpan.FromHours(2),
            dt => (dt.Hour % 4) != 0
        },
        // 6 hour => 1 hour every 12
        {
            TimeSpan.FromHours(6),
            dt => (dt.Hour % 12) != 0
        },
        // 12 hours => 1 hour every 24
        {
            TimeSpan.FromHours(12),
            dt => dt.Hour != 0
        },
        // 1 day => 1 day every 2
        {
            TimeSpan.FromDays(1),
            dt => (dt.Day % 2) != 0
        },
        // 2 days => 1 day every 4
        {
            TimeSpan.FromDays(2),
            dt => (dt.Day % 4) != 0
        },
        // 5 days => 1 day every 10
        {
            TimeSpan.FromDays(5),
            dt => (dt.Day % 10) != 0
        },
        // 10 days => 1 day every 20
        {
            TimeSpan.FromDays(10),
            dt => (dt.Day % 20) != 0
        },
        // 30 days => 1 day every 60
        {
            TimeSpan.FromDays(30),
            dt => (dt.Day % 60) != 0
        }
    };

    /// <summary>
    /// Steps ordered from coarsest to finest. GetTicks takes the first step that fits maxCount
    /// ticks and then ranks the resulting ticks in this same order.
    /// </summary>
    private static readonly List<TimeSpan> Priorities = new()
    {
        TimeSpan.FromDays(1),
        TimeSpan.FromHours(12),
        TimeSpan.FromHours(6),
        TimeSpan.FromHours(3),
        TimeSpan.FromHours(1),
        TimeSpan.FromMinutes(30),
        TimeSpan.FromMinutes(10),
        TimeSpan.FromMinutes(5),
        TimeSpan.FromMinutes(1),
        TimeSpan.FromSeconds(30),
        TimeSpan.FromSeconds(10),
        TimeSpan.FromSeconds(5),
        TimeSpan.FromSeconds(1),
        TimeSpan.FromMilliseconds(500),
        TimeSpan.FromMilliseconds(100)
    };
    /// <summary>
    /// Static field initializers run before the static constructor, which sorts this array
    /// ascending so SelectComfortDiff can scan it from the smallest step.
    /// </summary>
    private static readonly TimeSpan[] Diffs = DiffsAndOddRules.Keys.ToArray();

    private readonly TimeSpan _interval;

    public TicksCollection((DateTime from, DateTime to) range)
    {
        Range = range;
        _ticks = FillTicks(range);

        // True when every tick falls on a multiple of six hours, and also when the list is empty,
        // because All returns true for no elements.
        LongDatePatternDesired = _ticks.All(dt => (dt.Hour % 6) == 0);
        LongTimePatternDesired = _ticks.Any(dt => dt.Second > 0);
        // The step is read from the first two ticks. With fewer than two ticks it is zero, which
        // has no rule, so IsOdd then returns false.
        _interval = Count > 1 ? _ticks[1] - _ticks[0] : TimeSpan.Zero;
    }

    public bool IsOdd(DateTime current)
    {
        if (!DiffsAndOddRules.TryGetValue(_interval, out Func<DateTime, bool>? action))
        {
            return false;
        }

        return action(current);
    }

    static TicksCollection()
    {
        Array.Sort(Diffs);
    }

    /// <summary>
    /// Picks the largest step that does not exceed diff / count, or the smallest step if all of
    /// them are larger. For example, 1 hour / 5 = 12 min gives 10 min.
    /// </summary>
    private static TimeSpan SelectComfortDiff(TimeSpan diff, int count)
    {
        TimeSpan reqDiff = TimeSpan.FromTicks(diff.Ticks / count);
        Array.Sort(DiffsAndOddRules.Keys.ToArray());
        TimeSpan result = Diffs[0];

        foreach (TimeSpan p in Diffs)
        {
            if (p > reqDiff)
            {
                break;
            }

            result = p;
        }

        return result;
    }

    private static IReadOnlyList<DateTime> FillTicks((DateTime from, DateTime to) range)
    {
        var list = new List<DateTime>(8);
        TimeSpan diff = range.from.Subtract(range.to).Duration();
        // A zero-length range yields an empty list.
        if (diff <= TimeSpan.Zero)
        {
            return list;
        }

        TimeSpan delta = SelectComfortDiff(diff, 5);
        // Rounds from up to the next multiple of delta in absolute ticks, and moves a full step
        // when from is already aligned, so from itself is never a tick. For example, from 10:03
        // with a 10 min step gives 10:10.
        DateTime dt = range.from.AddTicks(delta.Ticks - range.from.Ticks % delta.Ticks);
        // The end of the range is exclusive.
        while (dt < range.to)
        {
            list.Add(dt);
            dt += delta;
        }

        return list;
    }

    #region Implementation of IEnumerable

    /// <summary>
    /// Enumeration, Count and the indexer expose the baseline ticks from the constructor, not the
    /// result of GetTicks.
    /// </summary>
    public IEnumerator<DateTime> GetEnumerator()
    {
        return _ticks.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => _ticks.GetEnumerator();

    #endregion

    #region Implementation of IReadOnlyCollection<out DateTime>

    public int Count => _ticks.Count;

    #endregion

    #region Implementation of IReadOnlyList<out DateTime>

    public DateTime this[int index] => _ticks[index];

    #endregion

    /// <summary>
    /// Chooses the coarsest priority with at least maxCount whole steps in the range and generates
    /// its aligned times, excluding from. It then collects them grouped by the coarsest priority
    /// each one aligns to. For example, 10:00–11:00 with maxCount 4 picks 10 min, giving
    /// 10:10–10:50, and returns 10:30, 10:10, 10:20, 10:40, 10:50. The count is checked only
    /// between priorities, so the result can exceed maxCount. A range with from after to, or one
    /// too short even at 100 ms, returns nothing.
    /// </summary>
    public IReadOnlyList<DateTime> GetTicks(int maxCount)
    {
        var list = new List<DateTime>(8);
        TimeSpan diff = Range.to - Range.from;
        foreach (TimeSpan pr in Priorities)
        {
            if ((diff.Ticks / pr.Ticks) >= maxCount)
            {
                for (DateTime dt = Range.from.AddTicks(pr.Ticks - Range.from.Ticks % pr.Ticks);
                    dt < Range.to;
                    dt += pr)
                {
                    list.Add(dt);
                }

                break;
            }
        }

        var total = new List<DateTime>(maxCount);
        foreach (TimeSpan pr in Priorities)
        {
            if (total.Count >= maxCount)
            {
                break;
            }
            foreach (DateTime dtTotal in list)
            {
                // A time aligned to a coarse step also aligns to every finer one, so this check
                // keeps it from being added again.
                if (total.Contains(dtTotal))
                {
                    continue;
                }

                // Alignment is tested on time of day, so day boundaries line up whatever the date.
                if ((dtTotal.TimeOfDay.Ticks % pr.Ticks) == 0)
                {
                    total.Add(dtTotal);
                }
            }
        }

        return total;
    }
}
