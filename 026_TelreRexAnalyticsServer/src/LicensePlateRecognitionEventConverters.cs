/*
 * Fills an analytics `CarNumberEvent` supplied by the caller from a client license-plate event.
 * Nested values go through the direction, state and object-class converters.
 */
using System;
using System.Runtime.CompilerServices;
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer
{
    public static class LicensePlateRecognitionEventConverters
    {
        public static void ConvertLicensePlateRecognitionEvent(LicensePlateRecognitionEvent ev, CarNumberEvent result)
        {
            result.Confidence = ev.Confidence;
            // `Direction` can end up null when the event's direction is null or of an unmapped
            // subtype.
            result.Direction = DirectionConverters.Convert(ev.Direction);
            result.Number = ev.Number;
            result.Country = ev.Country;
            result.CarID = ev.CarID;
            // A null `Groups` becomes an empty array, so readers of `result.Groups` need no null
            // check.
            result.Groups = ev.Groups ?? Array.Empty<string>();
            result.State = ev.State.Convert();
            result.ObjectClassType = ObjectClassTypesConverter.Convert(ev.ClassType);
        }
    }
}
