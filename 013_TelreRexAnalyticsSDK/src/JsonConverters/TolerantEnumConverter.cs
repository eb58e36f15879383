/*
 * Declares JSON enum converters: one that adds nothing to StringEnumConverter, and two that give
 * StringToEnumWithFallbackConverter an Unknown member as their fallback value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TelreRex.Analytics.SDK.JsonConverters
{
    public class TolerantEnumConverter : StringEnumConverter
    {
        
    }

    public class EventTypeConverter : StringToEnumWithFallbackConverter<EventType>
    {
        protected override EventType FallbackValue => EventType.Unknown;
    }
    
    public class DetectorTypeConverter : StringToEnumWithFallbackConverter<AnalyticsDetectorType>
    {
        protected override AnalyticsDetectorType FallbackValue => AnalyticsDetectorType.Unknown;
    }
}
