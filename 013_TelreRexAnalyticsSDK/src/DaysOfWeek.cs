/*
 * Weekday flags stored in a byte, with Sunday as the lowest bit; StringEnumConverter writes them
 * as names.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TelreRex.Analytics.SDK
{
    [JsonConverter(typeof(StringEnumConverter))]
    [Flags]
    public enum DaysOfWeek : byte
    {
        None     = 0b00000000,
        Sunday   = 0b00000001,
        Monday   = 0b00000010,
        Tuesday  = 0b00000100,
        Wednesday= 0b00001000,
        Thursday = 0b00010000,
        Friday   = 0b00100000,
        Saturday = 0b01000000,
        /// <summary>
        /// All is 0xFF, which also sets the bit above Saturday. Sunday through Saturday combined is
        /// therefore 0x7F and does not equal All.
        /// </summary>
        All      = 0b11111111
    }
}
