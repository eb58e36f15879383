/*
 * Implements the job endpoints as static handlers, each taking IJobScheduler from dependency
 * injection. Create validates watermark opacity, asks the scheduler for a job and maps it to a v1
 * or v2 response. Status, download and cancel look a job up by Guid. Run awaits the whole
 * execution and writes its own result to the HttpContext. The stream endpoints return a
 * server-sent event sequence from ServerSentEventSender that ends when the request aborts or the
 * host stops. Most failures become problem details with status 500 and the exception message, and
 * pipeline errors are condensed by FormatPipelineErrors.
 */
using System.Net.ServerSentEvents;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using TelreRex.Exporter.Api.Mapper;
using TelreRex.Exporter.Api.Requests;
using TelreRex.Exporter.Api.Responses;
using TelreRex.Exporter.Core;
using TelreRex.Exporter.Models;
using TelreRex.Exporter.Services;

namespace TelreRex.Exporter.Api.Controllers;

internal static class JobController
{
    public static IResult CreateJob([FromServices] IJobScheduler scheduler, CreateJobRequest request)
    {
        try
        {
            // With no watermark, both lifted comparisons on a null float? are false, so the
            // request passes; an opacity of 1.5 or -0.1 gets a 400 before the scheduler is called.
            if (request.Watermark?.Opacity < 0 || request.Watermark?.Opacity > 1)
                return Results.Problem(
                    detail: @"Opacity must be between 0.0 and 1.0",
                    statusCode: 400,
                    title: @"Incorrect opacity value");

            var job = scheduler.CreateJob(request);

            return Results.Ok(job.ToResponseV1());
        }
        catch (Exception e)
        {
            // Any exception thrown by the scheduler or the mapper becomes a 500, with the raw
            // exception message as detail.
            return Results.Problem(
                detail: e.Message,
                statusCode: 500,
                title: "Failed to create job");
        }
    }

    /// <summary>
    /// Uses the same validation and job creation as CreateJob; only the response shape differs.
    /// </summary>
    public static IResult CreateJobV2([FromServices] IJobScheduler scheduler, CreateJobRequest request)
    {
        try
        {
            if (request.Watermark?.Opacity < 0 || request.Watermark?.Opacity > 1)
                return Results.Problem(
                    detail: @"Opacity must be between 0.0 and 1.0",
                    statusCode: 400,
                    title: @"Incorrect opacity value");

            var job = scheduler.CreateJob(request);

            return Results.Ok(job.ToResponseV2());
        }
        catch (Exception e)
        {
            return Results.Problem(
                detail: e.Message,
                statusCode: 500,
                title: "Failed to create job");
        }
    }

    /// <summary>
    /// Returns Task instead of IResult, so every path must execute its result against the context
    /// itself before returning.
    /// </summary>
    public static async Task RunJobAsync(
        HttpContext context,
        [FromServices] IJobScheduler scheduler,
        [FromServices] IOptions<ObjectStoreConfig> objectStoreConfig,
        RunJobRequest request)
    {
        // When the bound options value is null, the route answers 405 and the scheduler is never
        // called.
        if (objectStoreConfig.Value is null)
        {
            await Results
                .StatusCode(StatusCodes.Status405MethodNotAllowed)
                .ExecuteAsync(context);

            return;
        }


        // Declared before the try so the catch can read job.Errors if the exception comes after
        // scheduler.RunJobAsync has returned, such as while the response is built or written; if
        // the scheduler call itself throws, job stays null and the exception message is used.
        IJobExporter? job = null;
        try
        {
            context.Response.Headers.Append("Connection", "keep-alive");

            // RequestAborted is passed so the run can observe a client disconnect.
            job = await scheduler.RunJobAsync(request, context.RequestAborted);

            // Only Completed counts as success. Any other returned status ends in a 500, with the
            // condensed pipeline errors when there are any and "Unknown error" otherwise.
            if (job.Status == JobStatus.Completed)
            {
                await Results.Ok(UploadObjectsResponse.From(job.SessionResult))
                    .ExecuteAsync(context);
            }
            else
            {
                await Results.Problem(
                        detail: job.Errors is { Count: > 0 }
                            ? FormatPipelineErrors(job.Errors)
                            : "Unknown error",
                        statusCode: 500,
                        title: "Failed to run job")
                    .ExecuteAsync(context);
            }
        }
        catch (Exception e)
        {
            await Results.Problem(
                    detail: job?.Errors is { Count: > 0 } ? FormatPipelineErrors(job.Errors) : e.Message,
                    statusCode: 500,
                    title: "Failed to run job")
                .ExecuteAsync(context);
        }
    }

    public static IResult CancelJob([FromServices] IJobScheduler scheduler, Guid id)
    {
        // TryCancelJob returning false gives a 404 whether the id is unknown or the job has
        // already finished; the two cases are not told apart.
        if (!scheduler.TryCancelJob(id))
        {
            var message = $"Job with id '{id}' not found or already completed";

            return Results.Problem(
                statusCode: 404,
                title: message);
        }

        return Results.NoContent();
    }

    public static IResult GetJobStatus([FromServices] IJobScheduler scheduler, Guid id)
    {
        try
        {
            if (!scheduler.TryGetJob(id, out var job))
            {
                var message = $"Job with id '{id}' not found";

                return Results.Problem(
                    statusCode: 404,
                    title: message);
            }

            return Results.Ok(job.ToResponseV1());
        }
        catch (Exception e)
        {
            return Results.Problem(
                detail: e.Message,
                statusCode: 500,
                title: "Failed get job");
        }
    }

    public static IResult GetJobStatusV2([FromServices] IJobScheduler scheduler, Guid id)
    {
        try
        {
            if (!scheduler.TryGetJob(id, out var job))
            {
                var message = $"Job with id '{id}' not found";

                return Results.Problem(
                    statusCode: 404,
                    title: message);
            }

            return Results.Ok(job.ToResponseV2());
        }
        catch (Exception e)
        {
            return Results.Problem(
                detail: e.Message,
                statusCode: 500,
                title: "Failed get job");
        }
    }

    public static IResult GetJobFile([FromServices] IJobScheduler scheduler, Guid id,
        [FromQuery] int index = 0)
    {
        try
        {
            if (!scheduler.TryGetJob(id, out var job))
            {
                var message = $"Job with id '{id}' not found";

                return Results.Problem(
                    statusCode: 404,
                    title: message);
            }

            // The index defaults to 0, the first output file. With two output files, index 2 or -1
            // gives a 404.
            if (index < 0 || index >= job.OutputFiles.Count)
            {
                var message = $"Job '{id}' has no file with index {index}";

                return Results.Problem(
                    statusCode: 404,
                    title: message);
            }

            var filePath = job.OutputFiles[index];

            // A job can list an output path that is no longer on disk, so existence is checked
            // before the file is opened.
            if (!Path.Exists(filePath))
            {
                var message = $"File with id '{id}' not found";

                return Results.Problem(
                    statusCode: 404,
                    title: message);
            }

            // Path.GetExtension keeps the leading dot, and the string match is case-sensitive, so
            // "clip.MP4" is sent as application/octet-stream.
            var contentType = Path.GetExtension(filePath) switch
            {
                ".mkv" => "video/x-matroska",
                ".mp4" => "video/mp4",
                _ => "application/octet-stream"
            };

            var fileStream = File.OpenRead(filePath);

            // Range processing is off, so each request streams the whole file from the start.
            return Results.File(
                fileStream: fileStream,
                contentType: contentType,
                fileDownloadName: Path.GetFileName(filePath),
                enableRangeProcessing: false);
        }
        catch (Exception e)
        {
            return Results.Problem(
                detail: e.Message,
                statusCode: 500,
                title: "Failed to download file");
        }
    }

    public static IResult GetJobEvent(HttpContext context, [FromServices] IJobScheduler scheduler,
        [FromServices] IHostApplicationLifetime hostApplicationLifetime)
    {
        // The linked token ends the event sequence on either a client disconnect or host shutdown.
        var cts = CancellationTokenSource.CreateLinkedTokenSource(
            context.RequestAborted,
            hostApplicationLifetime.ApplicationStopping);

        context.Response.Headers.Add("Connection", "keep-alive");

        return TypedResults.ServerSentEvents(
            GenerateEventsAsync(scheduler, cts.Token));
    }

    public static IResult GetJobEventV2(HttpContext context, [FromServices] IJobScheduler scheduler,
        [FromServices] IHostApplicationLifetime hostApplicationLifetime)
    {
        var cts = CancellationTokenSource.CreateLinkedTokenSource(
            context.RequestAborted,
            hostApplicationLifetime.ApplicationStopping);
        
        context.Response.Headers.Add("Connection", "keep-alive");

        return TypedResults.ServerSentEvents(
            GenerateEventsAsyncV2(scheduler, cts.Token));
    }

    /// <summary>
    /// Each stream connection gets its own ServerSentEventSender over the shared scheduler, so
    /// enumeration state is per subscriber.
    /// </summary>
    private static IAsyncEnumerable<SseItem<JobResponseV1>> GenerateEventsAsync(IJobScheduler scheduler,
        CancellationToken ct = default)
    {
        var sender = new ServerSentEventSender(scheduler);

        return sender.GenerateEventsV1Async(ct);
    }

    private static IAsyncEnumerable<SseItem<JobResponseV2>> GenerateEventsAsyncV2(IJobScheduler scheduler,
        CancellationToken ct = default)
    {
        var sender = new ServerSentEventSender(scheduler);

        return sender.GenerateEventsV2Async(ct);
    }

    /// <summary>
    /// Formats pipeline errors for an API response.
    /// Shows the root cause prominently; cascading errors are summarized.
    /// </summary>
    private static string FormatPipelineErrors(IReadOnlyList<PipelineError> errors)
    {
        // Example: errors A (root, "x"), B and C give "[A] x (+2 cascading error(s))". Every
        // non-root entry is counted, and only the first root cause is shown.
        var root = errors.FirstOrDefault(e => e.IsRootCause);
        if (root is not null)
        {
            var causeCount = errors.Count - 1;
            return causeCount > 0
                ? $"[{root.BlockName}] {root.Message} (+{causeCount} cascading error(s))"
                : $"[{root.BlockName}] {root.Message}";
        }

        // No explicit root cause — show all errors
        return string.Join("; ", errors.Select(e => $"[{e.BlockName}] {e.Message}"));
    }
}
