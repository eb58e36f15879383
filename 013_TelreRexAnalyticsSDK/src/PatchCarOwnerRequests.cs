/*
 * Owner models: AddCarOwner holds first, middle and last names under snake_case keys, CarOwner
 * adds an id, and ModifyCarOwner pairs an id with an AddCarOwner payload.
 */
using System;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    public class AddCarOwner
    {
        /// <summary>
        /// Has no Ignore setting, so a missing name is written as null.
        /// </summary>
        [JsonProperty("first_name")]
        public String FirstName { get; set; }

        [JsonProperty("middle_name")]
        public String MiddleName { get; set; }

        [JsonProperty("last_name")]
        public String LastName { get; set; }
    }

    public class CarOwner : AddCarOwner
    {
        [JsonProperty("id")]
        public String ID { get; set; }
    }

    // -- json-entities(#1) -- //
    public class ModifyCarOwner
    {
        [JsonProperty("id")]
        public String ID { get; set; }

        [JsonProperty("modify")]
        public AddCarOwner Modify { get; set; }
    }
    // -- !json-entities(#1) -- //
}
