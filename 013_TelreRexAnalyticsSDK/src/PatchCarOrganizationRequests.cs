/*
 * Organization models: AddCarOrganization holds a name, CarOrganization adds an id, and
 * ModifyCarOrganization pairs an id with an AddCarOrganization payload. The id property here is
 * spelled Id, not ID.
 */
using System;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    public class AddCarOrganization
    {
        [JsonProperty("name")]
        public String Name { get; set; }
    }

    public class CarOrganization : AddCarOrganization
    {
        [JsonProperty("id")]
        public String Id { get; set; }
    }

    // -- json-entities(#1) -- //
    public class ModifyCarOrganization
    {
        [JsonProperty("id")]
        public String Id { get; set; }

        [JsonProperty("modify")]
        public AddCarOrganization Modify { get; set; }
    }
    // -- !json-entities(#1) -- //
}
