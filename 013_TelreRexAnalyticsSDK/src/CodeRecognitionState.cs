/*
 * Code recognition outcome. Recognized is 0, and NotRecognized and NotFound follow as 1 and 2.
 */
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.JsonConverters;

namespace TelreRex.Analytics.SDK;

[JsonConverter(typeof(TolerantEnumConverter))]
public enum CodeRecognitionState
{
    Recognized = 0,
    NotRecognized,
    NotFound
}
