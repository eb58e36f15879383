namespace TelreRex.Exporter
{
    [global::System.Text.Json.Serialization.JsonSourceGenerationOptionsAttribute(WriteIndented = true)]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::TelreRex.Exporter.Api.Requests.CreateJobRequest))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::TelreRex.Exporter.Api.Requests.RunJobRequest))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::TelreRex.Exporter.Api.Responses.JobResponseV1))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::TelreRex.Exporter.Api.Responses.JobResponseV2))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareAuthRequest))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareAuthResponse))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareErrorResponse))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthRequest))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::System.Net.ServerSentEvents.SseItem<global::TelreRex.Exporter.Api.Responses.JobResponseV1>))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::System.Net.ServerSentEvents.SseItem<global::TelreRex.Exporter.Api.Responses.JobResponseV2>))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::TelreRex.Exporter.Core.UploadSessionParameters))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::System.Collections.Generic.List<global::TelreRex.Exporter.Api.Responses.JobError>))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::TelreRex.Exporter.Api.Responses.UploadObjectsResponse))]
    internal partial class AppJsonSerializerContext : global::System.Text.Json.Serialization.JsonSerializerContext
    {
    }
}
