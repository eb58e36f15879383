/*
 * Report kinds; UniqueReport is the only member, so it has the value 0, which is also the default.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.JsonConverters;

namespace TelreRex.Analytics.SDK
{
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum AnalyticsReportType
    {
        [Description("Unique person report")]
        UniqueReport
    }
}
