/*
 * Three-state histogram equalization switch; Default (0) is kept apart from an explicit On or Off.
 */
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.JsonConverters;

namespace TelreRex.Analytics.SDK
{
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum EqualizeHistogram
    {
        Default,
        On,
        Off
    }
}
