/*
 * Pairs one trigger with one action; Json.NET deserialization fails if either property is missing
 * or null.
 */
using Newtonsoft.Json;

namespace TelreRex.Analytics.Core
{
    public class AutomationSettings
    {
        [JsonProperty(Required = Required.Always)]
        public IAutomationTrigger Trigger { get; set; }

        [JsonProperty(Required = Required.Always)]
        public IAutomationAction Action { get; set; }
    }
}
