/*
 * Selects how the analysis frame rate is chosen; values are explicit, 0 to 2, with Auto as the
 * zero default.
 */
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.JsonConverters;

namespace TelreRex.Analytics.SDK
{
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum AnalysisFrameRate
    {
        Auto = 0,
        CameraRate = 1,
        UseFps = 2
    }
}
