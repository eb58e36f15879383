// Stand-in for FluentScheduler: when a job runs, set up with a fluent chain
// (ToRunNow(), or ToRunEvery(n).Days()/.Weeks().On(day), then .At(hours, minutes)).
namespace FluentScheduler;

public sealed class Schedule
{
    private int _interval = 1;
    private bool _weekly;
    private DayOfWeek? _day;
    private TimeSpan _time;

    internal Schedule(IAsyncJob job) => Job = job;

    internal IAsyncJob Job { get; }

    internal string? Name { get; private set; }

    internal bool RunOnce { get; private set; }

    internal DateTime? NextRun { get; set; }

    public Schedule WithName(string name)
    {
        Name = name;
        return this;
    }

    /// <summary>
    /// The job runs once, at once.
    /// </summary>
    public Schedule ToRunNow()
    {
        RunOnce = true;
        NextRun = DateTime.Now;
        return this;
    }

    /// <summary>
    /// Every interval days or weeks; an interval below one counts as one.
    /// </summary>
    public Schedule ToRunEvery(int interval)
    {
        _interval = Math.Max(1, interval);
        return this;
    }

    public Schedule Days()
    {
        _weekly = false;
        return this;
    }

    public Schedule Weeks()
    {
        _weekly = true;
        return this;
    }

    public Schedule On(DayOfWeek day)
    {
        _day = day;
        return this;
    }

    public Schedule At(int hours, int minutes)
    {
        _time = new TimeSpan(hours, minutes, 0);
        NextRun = Next(DateTime.Now, first: true);
        return this;
    }

    /// <summary>
    /// The next time after the given one: the same time of day, on the set weekday when weekly,
    /// interval days (or weeks) later once the first run has passed.
    /// </summary>
    internal DateTime Next(DateTime after, bool first = false)
    {
        var next = after.Date + _time;
        if (_weekly && _day.HasValue)
            next = next.AddDays(((int)_day.Value - (int)next.DayOfWeek + 7) % 7);
        if (next > after && first)
            return next;
        var step = _weekly ? 7 * _interval : _interval;
        while (next <= after)
            next = next.AddDays(step);
        return next;
    }
}
