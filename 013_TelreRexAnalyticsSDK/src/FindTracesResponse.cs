/*
 * Holds the "traces" strings, in the same shape that GetTracesRequest.Traces serializes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    public class FindTracesResponse
    {
        [JsonProperty ("traces")]
        public IReadOnlyList<string> Traces { get; set; }
    }
}
