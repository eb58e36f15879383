/*
 * A run request is a create request plus an optional "meta" value, kept as an unparsed
 * JsonElement.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Exporter.Api.Requests
{
    public class RunJobRequest : CreateJobRequest
    {
        [JsonPropertyName("meta")] public JsonElement? Meta { get; set; }
    }
}
