/*
 * Streams job updates to a client as server-sent events. The scheduler's JobCreated and
 * JobCompleted events and a 500 ms poll of running jobs all write into one shared bounded channel.
 * A generator reads that channel and wraps each job in an SseItem named "jobEvent". The handlers
 * are attached when enumeration starts, and they and the timer are released when it ends.
 */
using System.Runtime.CompilerServices;
using System.Threading.Channels;
using TelreRex.Exporter.Api.Mapper;
using TelreRex.Exporter.Api.Responses;
using TelreRex.Exporter.Models;

namespace TelreRex.Exporter.Services;

internal class ServerSentEventSender
{
    private readonly IJobScheduler _scheduler;
    
    private readonly Channel<IJobExporter> _channel;

    public ServerSentEventSender(IJobScheduler scheduler)
    {
        _scheduler = scheduler;
        // The channel holds at most 100 jobs; once it is full, a write discards the oldest queued
        // job instead of waiting, so TryWrite never blocks the event handlers or the timer. Those
        // handlers and the timer callback all write, hence SingleWriter is false.
        _channel = Channel.CreateBounded<IJobExporter>(new BoundedChannelOptions(100)
        {
            FullMode = BoundedChannelFullMode.DropOldest,
            SingleReader = true,
            SingleWriter = false
        });
    }

    private void SchedulerOnJobCreated(object? sender, IJobExporter e)
    {
        _channel.Writer.TryWrite(e);
    }
    
    private void SchedulerOnJobCompleted(object? sender, IJobExporter e)
    {
        _channel.Writer.TryWrite(e);
    }

    public async IAsyncEnumerable<System.Net.ServerSentEvents.SseItem<JobResponseV1>> GenerateEventsV1Async(
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        _scheduler.JobCreated += SchedulerOnJobCreated;
        _scheduler.JobCompleted += SchedulerOnJobCompleted;
        
        // Fires every 500 ms (the first time after 500 ms) and re-queues each running job, so
        // clients get repeated updates between the create and complete events; await using
        // disposes it when the enumerator is disposed.
        await using var timer = new Timer(_ =>
        {
            var jobs = _scheduler.GetAllJob().Where(s =>
                s.Status == JobStatus.Running);
            
            foreach (var job in jobs)
            {
                _channel.Writer.TryWrite(job);
            }

        }, null, TimeSpan.FromMilliseconds(500), TimeSpan.FromMilliseconds(500));
        
        try
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                IJobExporter? job;
                // A cancelled ReadAsync is caught and turned into a break, so the stream ends
                // normally. The read sits in its own try because yield return cannot appear inside
                // a try that has a catch.
                try
                {
                    job = await _channel.Reader.ReadAsync(cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                
                yield return new System.Net.ServerSentEvents.SseItem<JobResponseV1>(job.ToResponseV1(), "jobEvent")
                {
                    EventId = job.Id.ToString(), 
                    ReconnectionInterval = TimeSpan.FromSeconds(1)
                };
            }
        }
        finally
        {
            // Detaches the handlers when iteration stops, for example on client disconnect, so the
            // scheduler no longer writes into this channel.
            _scheduler.JobCreated -= SchedulerOnJobCreated;
            _scheduler.JobCompleted -= SchedulerOnJobCompleted;
        }
    }
    
    /// <summary>
    /// Same flow as GenerateEventsV1Async, but maps each job with ToResponseV2.
    /// </summary>
    public async IAsyncEnumerable<System.Net.ServerSentEvents.SseItem<JobResponseV2>> GenerateEventsV2Async(
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        _scheduler.JobCreated += SchedulerOnJobCreated;
        _scheduler.JobCompleted += SchedulerOnJobCompleted;
        
        await using var timer = new Timer(_ =>
        {
            var jobs = _scheduler.GetAllJob().Where(s =>
                s.Status == JobStatus.Running);
            
            foreach (var job in jobs)
            {
                _channel.Writer.TryWrite(job);
            }

        }, null, TimeSpan.FromMilliseconds(500), TimeSpan.FromMilliseconds(500));
        
        try
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                IJobExporter? job;
                try
                {
                    job = await _channel.Reader.ReadAsync(cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                
                yield return new System.Net.ServerSentEvents.SseItem<JobResponseV2>(job.ToResponseV2(), "jobEvent")
                {
                    EventId = job.Id.ToString(), 
                    ReconnectionInterval = TimeSpan.FromSeconds(1)
                };
            }
        }
        finally
        {
            _scheduler.JobCreated -= SchedulerOnJobCreated;
            _scheduler.JobCompleted -= SchedulerOnJobCompleted;
        }
    }
}
