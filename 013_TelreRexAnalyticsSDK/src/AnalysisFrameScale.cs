/*
 * Analysis frame scale levels with explicit values: Optimal is 0, the graded levels are powers of
 * two from 1 to 16, and Original is 255.
 */
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.JsonConverters;

namespace TelreRex.Analytics.SDK
{
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum AnalysisFrameScale
    {
        Optimal = 0,
        VeryLow = 1,
        Low = 2,
        Normal = 4,
        High = 8,
        VeryHigh = 16,
        Original = 0xFF
    }
}
