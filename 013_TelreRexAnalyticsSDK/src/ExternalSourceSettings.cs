/*
 * Describes an external event source by its type and module list, serialized under the fixed JSON
 * names "SourceType" and "Modules".
 */
using Newtonsoft.Json;
using System.Linq;

namespace TelreRex.Analytics.SDK
{
    public class ExternalSourceSettings
    {
        // The analytics core reads it as SourceType.
        [JsonProperty("SourceType")]
        public EventSourceType EventSourceType { get; set; }

        [JsonProperty("Modules")]
        public string[] Modules { get; set; } = [];

        public ExternalSourceSettings(ExternalSourceSettings reactionOnPinState)
        {
            if (reactionOnPinState != null)
            {
                EventSourceType = reactionOnPinState.EventSourceType;
                // ToArray makes a new array, so later edits to either object's Modules elements do
                // not show in the other.
                Modules = reactionOnPinState.Modules.ToArray();
            }
        }

        public ExternalSourceSettings()
        {
        }
    }
}
