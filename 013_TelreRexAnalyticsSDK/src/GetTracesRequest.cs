/*
 * Extends VersionedRequest with a traces list and a nullable withImages flag; with no Ignore
 * settings, nulls are written as null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK;

namespace TelreRex.Analytics.SDK
{
    public class GetTracesRequest : VersionedRequest
    {
        public GetTracesRequest ()
        { }

        [JsonProperty ("traces")]
        public IReadOnlyList<string> Traces { get; set; }

        [JsonProperty ("withImages")]
        public Boolean? WithImages { get; set; }
    }
}
