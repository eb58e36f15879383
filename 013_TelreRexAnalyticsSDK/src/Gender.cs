/*
 * Estimated gender with explicit values; Unknown is 0, the value of an unset field.
 */
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.JsonConverters;

namespace TelreRex.Analytics.SDK
{
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum Gender
    {
        Unknown = 0,
        Male = 1,
        Female = 2,
    }
}
