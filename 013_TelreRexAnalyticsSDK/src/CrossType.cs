/*
 * Crossing direction flags. Both equals Inside|Outside (1|2 = 3), and Default sets no direction.
 */
using System;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.JsonConverters;

namespace TelreRex.Analytics.SDK
{
    [JsonConverter(typeof(TolerantEnumConverter))]
    [Flags]
    public enum CrossType
    {
        Default = 0,
        Inside = 0x01,
        Outside = 0x02,
        Both = 0x03
    }
}
