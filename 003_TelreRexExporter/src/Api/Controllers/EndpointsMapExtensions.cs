/*
 * Registers the job HTTP endpoints under two route groups, /api/jobs and /api/v2/jobs. Each route
 * is bound to a static JobController handler, and its documented responses are declared for
 * OpenAPI. The v1 group has create, run, status, download, event stream and cancel. The v2 group
 * has only create, status and stream, and those return JobResponseV2 instead of JobResponseV1. The
 * builder is returned so further mappings can be chained.
 */
using TelreRex.Exporter.Api.Responses;

#pragma warning disable ASP0013 // сигнализирует что можно сделать компактнее, но для понимания структуры лучше не сжимать

namespace TelreRex.Exporter.Api.Controllers;

internal static class EndpointsMapExtensions
{
    internal static IEndpointRouteBuilder MapJob(this IEndpointRouteBuilder builder)
    {
        // Both groups use the same "Jobs" tag, so v1 and v2 routes are listed together in the
        // generated API description.
        var group = builder.MapGroup("/api/jobs").WithTags("Jobs");
        var groupV2 = builder.MapGroup("/api/v2/jobs").WithTags("Jobs");

        group.MapPost("/", JobController.CreateJob)
            .Produces(StatusCodes.Status200OK, typeof(JobResponseV1))
            .ProducesProblem(StatusCodes.Status500InternalServerError)
            .WithDescription("Создание задания на выгрузку архива");

        groupV2.MapPost("/", JobController.CreateJobV2)
            .Produces(StatusCodes.Status200OK, typeof(JobResponseV2))
            .ProducesProblem(StatusCodes.Status500InternalServerError)
            .WithDescription("Создание задания на выгрузку архива");

        // PUT on the group root is handled by RunJobAsync, which answers only after the
        // scheduler's run has returned.
        group.MapPut("/", JobController.RunJobAsync)
            .Produces(StatusCodes.Status200OK, typeof(UploadObjectsResponse))
            .ProducesProblem(StatusCodes.Status500InternalServerError)
            .WithDescription("Запуск задания на выгрузку архива");

        group.MapGet("/{id}", JobController.GetJobStatus)
            .Produces(StatusCodes.Status200OK, typeof(JobResponseV1))
            .ProducesProblem(StatusCodes.Status404NotFound)
            .ProducesProblem(StatusCodes.Status500InternalServerError)
            .WithDescription("Получение статуса выполнения задания");

        groupV2.MapGet("/{id}", JobController.GetJobStatusV2)
            .Produces(StatusCodes.Status200OK, typeof(JobResponseV2))
            .ProducesProblem(StatusCodes.Status404NotFound)
            .ProducesProblem(StatusCodes.Status500InternalServerError)
            .WithDescription("Получение статуса выполнения задания");

        // The declared content types match the extensions that GetJobFile maps explicitly; the
        // optional index query parameter picks which output file is sent.
        group.MapGet("/{id}/download", JobController.GetJobFile)
            .Produces<IResult>(StatusCodes.Status200OK, "video/mp4", "video/x-matroska")
            .ProducesProblem(StatusCodes.Status404NotFound)
            .ProducesProblem(StatusCodes.Status500InternalServerError)
            .WithDescription("Скачать файл задания архива");

        // "/stream" is a literal segment, and ASP.NET Core routing ranks literal segments above
        // the "{id}" parameter route, so GET /api/jobs/stream reaches the event stream and not the
        // status lookup.
        group.MapGet("/stream", JobController.GetJobEvent)
            .Produces<IResult>(StatusCodes.Status200OK)
            .ProducesProblem(StatusCodes.Status500InternalServerError)
            .WithDescription("Stream уведомлений о заданий на выгрузку");

        groupV2.MapGet("/stream", JobController.GetJobEventV2)
            .Produces<IResult>(StatusCodes.Status200OK)
            .ProducesProblem(StatusCodes.Status500InternalServerError)
            .WithDescription("Stream уведомлений о заданий на выгрузку");

        // A successful cancel returns 204 with no body, and an unknown or finished job returns
        // 404.
        group.MapDelete("/{id}", JobController.CancelJob)
            .Produces(StatusCodes.Status204NoContent)
            .ProducesProblem(StatusCodes.Status404NotFound)
            .WithDescription("Отмена задания");

        return builder;
    }
}
