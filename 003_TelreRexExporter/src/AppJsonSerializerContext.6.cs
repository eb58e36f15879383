using System.Text.Json.Serialization;
using TelreRex.Exporter.Api.Requests;
using TelreRex.Exporter.Api.Responses;
using TelreRex.Exporter.Core;
using TelreRex.Exporter.Models.Middleware;

namespace TelreRex.Exporter;

[JsonSourceGenerationOptions(WriteIndented = true)]
[JsonSerializable(typeof(CreateJobRequest))]
[JsonSerializable(typeof(RunJobRequest))]
[JsonSerializable(typeof(JobResponseV1))]
[JsonSerializable(typeof(JobResponseV2))]
[JsonSerializable(typeof(MiddlewareAuthRequest))]
[JsonSerializable(typeof(MiddlewareAuthResponse))]
[JsonSerializable(typeof(MiddlewareErrorResponse))]
[JsonSerializable(typeof(MiddlewareVideoAuthRequest))]
[JsonSerializable(typeof(MiddlewareVideoAuthResponse))]
[JsonSerializable(typeof(System.Net.ServerSentEvents.SseItem<JobResponseV1>))]
[JsonSerializable(typeof(System.Net.ServerSentEvents.SseItem<JobResponseV2>))]
[JsonSerializable(typeof(UploadSessionParameters))]
[JsonSerializable(typeof(List<JobError>))]
[JsonSerializable(typeof(UploadObjectsResponse))]
internal partial class AppJsonSerializerContext : JsonSerializerContext;
