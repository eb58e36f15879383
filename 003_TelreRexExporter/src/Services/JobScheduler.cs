/*
 * Runs export pipeline jobs either queued through CreateJob or inline through RunJobAsync. Queued
 * jobs are stored in _jobs and written to a channel, and the ExecuteAsync loop takes them one by
 * one and starts each on the thread pool. Both paths share one semaphore, so at most
 * maxConcurrentJobs jobs run at once. A timer calls HardwareDeviceManager.Cleanup only when
 * nothing is running and every tracked job is old and not queued. StopAsync waits briefly for
 * running tracked jobs and cancels any that remain.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using TelreRex.Exporter.Api.Requests;
using TelreRex.Exporter.ArchiveSource;
using TelreRex.Exporter.Codec;
using TelreRex.Exporter.Models;

namespace TelreRex.Exporter.Services;

internal class JobScheduler : BackgroundService, IJobScheduler
{
    private readonly ILoggerFactory _loggerFactory;
    private readonly ILogger<JobScheduler> _logger;
    private readonly ArchiveConnectionFactory _connectionFactory;
    private readonly AsyncCollection<IJobExporter> _queue = new();
    private readonly ConcurrentDictionary<Guid, IJobExporter> _jobs = new();
    /// <summary>
    /// Queued and inline jobs share this. A permit is taken before a job starts and released in a
    /// finally block.
    /// </summary>
    private readonly SemaphoreSlim _semaphore;
    private readonly int _maxConcurrentJobs;
    /// <summary>
    /// This is both the timer period and the minimum job age before cleanup may run.
    /// </summary>
    private readonly TimeSpan _timeOutClear = TimeSpan.FromSeconds(60f);
    private Timer? _cleanupTimer;
    /// <summary>
    /// Counts RunJobAsync calls in progress; those jobs are not in _jobs, so this counter is the
    /// only way cleanup sees them.
    /// </summary>
    private int _inlineJobsRunning;
    private readonly IUploadServiceFactory _uploadServiceFactory;

    public event EventHandler<IJobExporter>? JobCreated;
    public event EventHandler<IJobExporter>? JobCompleted;

    public JobScheduler(ArchiveConnectionFactory connectionFactory,
        IUploadServiceFactory uploadServiceFactory,
        ILoggerFactory loggerFactory, int maxConcurrentJobs = 3)
    {
        _connectionFactory = connectionFactory;
        _uploadServiceFactory = uploadServiceFactory;
        _loggerFactory = loggerFactory;
        _logger = _loggerFactory.CreateLogger<JobScheduler>();
        _maxConcurrentJobs = maxConcurrentJobs;
        _semaphore = new SemaphoreSlim(maxConcurrentJobs, maxConcurrentJobs);
        // The first tick comes after 60 seconds and then repeats every 60 seconds on a thread-pool
        // thread.
        _cleanupTimer = new Timer(CleanupHardwareDevices, null, _timeOutClear, _timeOutClear);
    }

    public override void Dispose()
    {
        base.Dispose();
        _semaphore.Dispose();

        foreach (var pipelineJob in _jobs.Values)
        {
            pipelineJob.Dispose();
        }

        _jobs.Clear();
    }

    public IJobExporter CreateJob(CreateJobRequest request)
    {
        var pipelineJob = new PipelineJob(_connectionFactory, request, _uploadServiceFactory.Create(), _loggerFactory);

        // The job is stored before it is queued, so TryGetJob finds it even while it waits for a
        // slot.
        _jobs[pipelineJob.Id] = pipelineJob;
        _queue.Add(pipelineJob);

        _logger.LogInformation("Job {JobId} created", pipelineJob.Id);

        // Handlers run synchronously on the caller's thread before the job is returned.
        JobCreated?.Invoke(this, pipelineJob);

        return pipelineJob;
    }

    public bool TryGetJob(Guid id, [MaybeNullWhen(false)] out IJobExporter? job)
    {
        return _jobs.TryGetValue(id, out job);
    }

    public bool TryCancelJob(Guid id)
    {
        if (!_jobs.TryGetValue(id, out var job))
        {
            return false;
        }

        // An unknown id gives false; otherwise the result is whatever the job's own Cancel
        // reports.
        return job.Cancel();
    }

    public IReadOnlyList<IJobExporter> GetAllJob()
    {
        // Returns a snapshot copy, so jobs added later do not appear in it.
        return _jobs.Values.ToList();
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogInformation("JobSchedulerService started. Max concurrent jobs: {MaxConcurrent}", _maxConcurrentJobs);

        while (!stoppingToken.IsCancellationRequested)
        {
            // Waits for the next queued job. Stopping throws OperationCanceledException, which
            // ends the loop.
            var job = await _queue.TakeAsync(stoppingToken);

            // The permit is taken before the job is spawned, so while all slots are busy the loop
            // stops taking from the channel.
            await _semaphore.WaitAsync(stoppingToken);

            // The job is started without being awaited. The finally block runs even if Start
            // throws, so the slot is freed and JobCompleted fires on the worker thread.
            _ = Task.Run(async () =>
            {
                try
                {
                    await job.Start(stoppingToken);
                }
                finally
                {
                    _semaphore.Release();
                    _logger.LogInformation("Job {JobId} finished as '{Status}'", job.Id, job.Status);
                    JobCompleted?.Invoke(this, job);
                }
            }, stoppingToken);
        }
    }

    /// <summary>
    /// Runs the job inline and never adds it to the job dictionary, so TryGetJob and TryCancelJob
    /// never see it; cleanup is held off by a counter while it runs.
    /// </summary>
    public async Task<IJobExporter> RunJobAsync(RunJobRequest request, CancellationToken stoppingToken)
    {
        var job = new PipelineJob(_connectionFactory, request, _uploadServiceFactory.Create(), _loggerFactory);

        _logger.LogInformation("Job {JobId} created", job.Id);

        await _semaphore.WaitAsync(stoppingToken);
        // The counter rises only after a slot is won, so an inline job still waiting for a permit
        // does not hold off cleanup.
        Interlocked.Increment(ref _inlineJobsRunning);

        try
        {
            await job.Start(stoppingToken);
        }
        finally
        {
            Interlocked.Decrement(ref _inlineJobsRunning);
            _semaphore.Release();
            _logger.LogInformation("Job {JobId} finished as '{Status}'", job.Id, job.Status);
        }

        return job;
    }

    private void CleanupHardwareDevices(object? state)
    {
        try
        {
            // Any running job, inline or tracked, skips this tick.
            if (Volatile.Read(ref _inlineJobsRunning) > 0 || _jobs.Values.Any(job => job.Status == JobStatus.Running))
            {
                return;
            }

            // Each tracked job must also be older than 60 seconds by CreatedAt. For example, a
            // finished job created 45 seconds ago blocks cleanup until a later tick. With no
            // tracked jobs, All returns true and cleanup runs.
            bool allJobsInactive = _jobs.Values.All(x =>
                x.Status != JobStatus.Running &&
                x.Status != JobStatus.Queued &&
                DateTime.UtcNow - x.CreatedAt > _timeOutClear);

            if (!allJobsInactive)
            {
                return;
            }

            _logger.LogDebug("Cleaning up HardwareDeviceManager");
            HardwareDeviceManager.Cleanup();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error during HardwareDeviceManager cleanup");
        }
    }


    public override async Task StopAsync(CancellationToken cancellationToken)
    {
        _logger.LogInformation("JobSchedulerService stopping. Waiting for running jobs...");

        _cleanupTimer?.DisposeAsync();

        // Only tracked jobs are checked here; inline jobs are not waited for.
        var runningJobs = _jobs.Values.Where(j => j.Status == JobStatus.Running).ToList();

        if (runningJobs.Any())
        {
            _logger.LogInformation("Waiting for {Count} running jobs to complete", runningJobs.Count);

            // Polls every 100 ms for up to 2 seconds. Jobs still running after that are cancelled.
            var timeout = TimeSpan.FromSeconds(2);
            var startTime = DateTime.UtcNow;

            while (runningJobs.Any(j => j.Status == JobStatus.Running)
                 && (DateTime.UtcNow - startTime) < timeout)
            {
                await Task.Delay(100, cancellationToken);
            }

            foreach (var job in runningJobs.Where(j => j.Status == JobStatus.Running))
            {
                job.Cancel();
                _logger.LogWarning("Job {JobId} cancelled due to shutdown", job.Id);
            }
        }

        // The base call cancels stoppingToken and waits for ExecuteAsync to return.
        await base.StopAsync(cancellationToken);
    }

    /// <summary>
    /// Wraps an unbounded channel; SingleReader matches the single ExecuteAsync loop that reads it.
    /// </summary>
    private class AsyncCollection<T>
    {
        private readonly System.Threading.Channels.Channel<T> _channel = System.Threading.Channels.Channel.CreateUnbounded<T>(new System.Threading.Channels.UnboundedChannelOptions
        {
            SingleReader = true
        });

        /// <summary>
        /// The channel is unbounded, so Add never waits.
        /// </summary>
        public void Add(T item) => _channel.Writer.TryWrite(item);

        public async ValueTask<T> TakeAsync(CancellationToken cancellationToken) => await _channel.Reader.ReadAsync(cancellationToken);
    }
}
