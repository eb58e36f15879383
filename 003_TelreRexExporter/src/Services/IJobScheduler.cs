/*
 * A hosted service contract that creates, runs, looks up, lists and cancels export jobs, and
 * raises events when a job is created or completed.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Hosting;
using TelreRex.Exporter.Api.Requests;
using TelreRex.Exporter.Models;

namespace TelreRex.Exporter.Services;

internal interface IJobScheduler : IHostedService
{
    event EventHandler<IJobExporter> JobCreated;
    event EventHandler<IJobExporter> JobCompleted;

    IJobExporter CreateJob(CreateJobRequest request);
    Task<IJobExporter> RunJobAsync(RunJobRequest request, CancellationToken stoppingToken);
    /// <summary>
    /// When this returns false, job may be null, which the MaybeNullWhen attribute tells
    /// nullability analysis.
    /// </summary>
    bool TryGetJob(Guid id, [MaybeNullWhen(false)] out IJobExporter job);
    bool TryCancelJob(Guid id);
    IReadOnlyList<IJobExporter> GetAllJob();
}
