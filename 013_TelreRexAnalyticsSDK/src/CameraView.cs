/*
 * Camera viewing position relative to the scene; Horizontal is the zero default.
 */
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.JsonConverters;

namespace TelreRex.Analytics.SDK
{
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum CameraView
    {
        Horizontal,
        Overhead,
        Angle
    }
}
