/*
 * How an object relates to an area: inside, intersecting or outside. Inside is the zero default.
 */
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.JsonConverters;

namespace TelreRex.Analytics.SDK
{
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum AreaMode
    {
        Inside,
        Intersect,
        Outside
    }
}
