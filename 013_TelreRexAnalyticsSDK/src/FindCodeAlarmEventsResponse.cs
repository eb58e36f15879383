/*
 * Response body of a code alarm event search: a JSON events list of GUIDs.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK
{
    public class FindCodeAlarmEventsResponse
    {
        [JsonProperty("events")]
        public IReadOnlyList<Guid> Events { get; set; }
    }
}
