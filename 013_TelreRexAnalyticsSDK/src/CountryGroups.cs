/*
 * Region groups as bit flags that can be combined; for example, Russia|Cis is 6.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.JsonConverters;

namespace TelreRex.Analytics.SDK
{
    [JsonConverter(typeof(TolerantEnumConverter))]
    [Flags]
    public enum CountryGroups
    {
        None = 0,
        /// <summary>
        /// Bit 0 (value 1) is left unused, so the regions start at 2.
        /// </summary>
        [Description("Регион Россия")] Russia = 0b00000010,
        [Description("Регион СНГ")] Cis = 0b00000100,
        [Description("Регион Америка")] America = 0b00001000,
        [Description("Регион Азия")] Asia = 0b00010000,
        [Description("Регион Европа")] Europa = 0b00100000
    }
}
