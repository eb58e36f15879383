/*
 * Request model for a trace search that Newtonsoft.Json turns into JSON: a time range, a camera
 * list, a sort order, a count and a nested tree of filters. Every property uses
 * DefaultValueHandling.Ignore. Each one is nullable or a reference, so its default is null, and
 * only properties that were set appear in the output. TraceFilters extends
 * NumberRecognitionFilters, and each filter is an IncludeExcludeRule that holds two optional
 * lists.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    // -- json-entities(#1) -- //
    public class FindTracesRequest
    {
        [JsonProperty ("start", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? StartTime { get; set; }

        [JsonProperty ("end", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Written under the key "cameras", even though the property is named Markers.
        /// </summary>
        [JsonProperty ("cameras", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IReadOnlyList<string> Markers { get; set; }

        [JsonProperty ("descending", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? OrderByDescending { get; set; }

        /// <summary>
        /// Ignore compares with the default of int?, which is null, so Count = 0 is still written
        /// as "count": 0, and only null drops the key; "descending": false is kept the same way.
        /// </summary>
        [JsonProperty ("count", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Count { get; set; }

        [JsonProperty ("filters", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public TraceFilters Filters { get; set; }
    }

    // -- json-entities(#2) -- //
    public class NumberRecognitionFilters
    {
        [JsonProperty ("numbers", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<string> Numbers { get; set; }

        [JsonProperty ("directions", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<MovingDirection> Directions { get; set; }
    }


    /// <summary>
    /// Serialized objects carry the inherited "numbers" and "directions" keys alongside the ones
    /// declared here.
    /// </summary>
    public class TraceFilters : NumberRecognitionFilters
    {
        [JsonProperty ("owners", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<string> Owners { get; set; }

        [JsonProperty ("models", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<string> Models { get; set; }

        [JsonProperty ("groups", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<string> Groups { get; set; }

        [JsonProperty ("states", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<NumberRecognitionState> States { get; set; }

        [JsonProperty ("colors", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<string> Colors { get; set; }

        [JsonProperty ("countries", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<string> Countries { get; set; }

        [JsonProperty ("conditions", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<string> Conditions { get; set; }

        [JsonProperty ("organizations", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<string> Organizations { get; set; }
    }

    public class IncludeExcludeRule<T>
    {
        [JsonProperty ("include", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IReadOnlyList<T> Include { get; set; }

        /// <summary>
        /// An empty list is not null, so it is written as []; a rule object with both lists null
        /// still becomes {}.
        /// </summary>
        [JsonProperty ("exclude", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IReadOnlyList<T> Exclude { get; set; }
    }

    // -- !json-entities(#2) -- //
    // -- !json-entities(#1) -- //
}
