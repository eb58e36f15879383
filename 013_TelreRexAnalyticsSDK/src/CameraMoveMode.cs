/*
 * Camera mobility, either static, PTZ or zoom, with Static as the zero default.
 */
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.JsonConverters;

namespace TelreRex.Analytics.SDK
{
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum CameraMoveMode
    {
        Static,
        PTZ,
        Zoom
    }
}
