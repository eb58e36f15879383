/*
 * Flags for emerged object kinds, left or removed. All is Left|Removed = 3, and Default sets
 * neither.
 */
using System;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.JsonConverters;

namespace TelreRex.Analytics.SDK
{
    [JsonConverter(typeof(TolerantEnumConverter))]
    [Flags]
    public enum EmergedObjectType
    {
        Default = 0,
        Left = 0x01,
        Removed = 0x02,
        All = Left | Removed
    }
}
