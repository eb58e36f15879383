/*
 * Models for paging and filtering a car query and for a car's full record, all serialized with
 * Newtonsoft.Json. FindCarsFilterRequest nests CarFilters, whose rules reuse IncludeExcludeRule
 * from the trace search. GetCarProperties nests CarBrandModel, CarColor, CarOwner, CarOrganization
 * and CarGroup.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    public class PageRequestParameters
    {
        /// <summary>
        /// A null offset or limit is left out of the JSON; 0 is not the default of UInt32?, so it
        /// is written.
        /// </summary>
        [JsonProperty("offset", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public UInt32? Offset { get; set; } = null;

        [JsonProperty("limit", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public UInt32? Limit { get; set; } = null;
    }

    public class CarFilters
    {
        /// <summary>
        /// Each rule starts as a new empty object rather than null, so Ignore never drops it. A
        /// fresh CarFilters serializes as six empty objects such as "numbers": {}, because the
        /// inner include and exclude lists are null and omitted. Set a rule to null to leave its
        /// key out.
        /// </summary>
        [JsonProperty("numbers", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<String> Numbers { get; set; } = new IncludeExcludeRule<String>();

        [JsonProperty("countries", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<String> Countries { get; set; } = new IncludeExcludeRule<String>();

        [JsonProperty("owners", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<String> Owners { get; set; } = new IncludeExcludeRule<String>();

        [JsonProperty("models", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<String> Models { get; set; } = new IncludeExcludeRule<String>();

        [JsonProperty("groups", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<String> Groups { get; set; } = new IncludeExcludeRule<String>();

        [JsonProperty("colors", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IncludeExcludeRule<String> Colors { get; set; } = new IncludeExcludeRule<String>();
    }

    // -- json-entities(#1) -- //
    public class FindCarsFilterRequest
    {
        [JsonProperty("fields", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public String Fields { get; set; }

        /// <summary>
        /// Unlike PageRequestParameters, offset and limit have no Ignore setting, so a null value
        /// is written as "offset": null.
        /// </summary>
        [JsonProperty("offset")]
        public UInt32? Offset { get; set; } = null;

        [JsonProperty("limit")]
        public UInt32? Limit { get; set; } = null;

        [JsonProperty("filters", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public CarFilters Filters { get; set; }
    }
    // -- !json-entities(#1) -- //

    // -- json-entities(#2) -- //
    public class GetCarProperties
    {
        /// <summary>
        /// id, number, country and info are always written, null or not; the nested objects below
        /// are dropped when null.
        /// </summary>
        [JsonProperty("id")]
        public String ID { get; set; }

        [JsonProperty("number")]
        public String Number { get; set; }

        [JsonProperty("country")]
        public String Country { get; set; }

        [JsonProperty("model", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public CarBrandModel Model { get; set; }

        [JsonProperty("color", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public CarColor Color { get; set; }

        [JsonProperty("owner", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public CarOwner Owner { get; set; }

        [JsonProperty("organization", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public CarOrganization Organization { get; set; }

        [JsonProperty("groups",    DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<CarGroup>   Groups { get; set; }

        [JsonProperty("info")]
        public String Information { get; set; }
    }
    // -- !json-entities(#2) -- //
}
