/*
 * Camera lens kind; Normal is declared first and so is the zero default.
 */
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.JsonConverters;

namespace TelreRex.Analytics.SDK
{
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum CameraFieldOfView
    {
        Normal,
        WideAngle,
        FishEye
    }
}
