// Stand-in for FluentScheduler: the scheduler. Once initialized it looks every second for the jobs
// that are due, runs each one (without waiting for it) and sets its next run; a job set to run now
// runs once.
namespace FluentScheduler;

public static class JobManager
{
    private static readonly object Sync = new();
    private static readonly List<Schedule> Schedules = new();
    private static Timer? _timer;

    public static void Initialize()
    {
        lock (Sync)
            _timer ??= new Timer(_ => RunDueJobs(), null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
    }

    public static void AddJob(IAsyncJob job, Action<Schedule> schedule)
    {
        var item = new Schedule(job ?? throw new ArgumentNullException(nameof(job)));
        schedule(item);
        lock (Sync)
            Schedules.Add(item);
        if (item.RunOnce)
            RunDueJobs();
    }

    public static void RemoveAllJobs()
    {
        lock (Sync)
            Schedules.Clear();
    }

    private static void RunDueJobs()
    {
        var now = DateTime.Now;
        List<Schedule> due;
        lock (Sync)
        {
            if (_timer == null)
                return;
            due = Schedules.Where(s => s.NextRun <= now).ToList();
            foreach (var schedule in due)
            {
                if (schedule.RunOnce)
                    Schedules.Remove(schedule);
                else
                    schedule.NextRun = schedule.Next(now);
            }
        }

        foreach (var schedule in due)
            _ = Run(schedule.Job);
    }

    private static async Task Run(IAsyncJob job)
    {
        try
        {
            await job.ExecuteAsync().ConfigureAwait(false);
        }
        catch (Exception)
        {
            // A failing job does not stop the scheduler.
        }
    }
}
