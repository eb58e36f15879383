/*
 * Three-valued absence classification; None comes first, so it is the zero default, and the enum
 * is serialized through TolerantEnumConverter.
 */
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.JsonConverters;

namespace TelreRex.Analytics.SDK
{
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum AbsenceReason
    {
        None,
        Respectful,
        Disrespectful
    }
}
