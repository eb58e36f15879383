/*
 * Models JSON error bodies: the base maps "code" and "description", and a channel-group deletion
 * variant adds three string lists of conditions.
 */
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK.Http;

public class ErrorMessage
{
    [JsonProperty("code")]
    public ExceptionEnum ErrorCode { get; set; }

    [JsonProperty("description")]
    public string? ErrorDescription { get; set; }
}

public class DeleteChannelGroupErrorMessage : ErrorMessage
{
    [JsonProperty("autoConditions")]
    public IReadOnlyList<string> AutoConditions { get; set; } = [];

    [JsonProperty("classCountingConditions")]
    public IReadOnlyList<string> ClassCountingConditions { get; set; } = [];

    [JsonProperty("qrConditions")]
    public IReadOnlyList<string> QrConditions { get; set; } = [];
}
