/*
 * Turns JSON into a concrete alarm event when an abstract or interface type is requested: the
 * object's eventType field picks the subclass, and writing is left to the default serializer.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TelreRex.Analytics.SDK.JsonConverters
{
    public class SdkAlarmEventTypesConverter: JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            // Only abstract or interface targets match, so a concrete AlarmEvent type is read by
            // the serializer as usual.
            return (objectType.IsInterface || objectType.IsAbstract)
                        && typeof(AlarmEvent).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The whole object is loaded first so the field can be read before a type is chosen.
            JObject jsonObject = JObject.Load(reader);
            var eventTypeString = jsonObject["eventType"]?.Value<string>();
            switch (eventTypeString)
            {
                case "code":
                    return jsonObject.ToObject<CodeAlarmEvent>(serializer);
                case "unknown":
                    return jsonObject.ToObject<UnknownAlarmEvent>(serializer);
                default:
                    // A missing eventType, or any value other than the two listed, yields null
                    // rather than an error.
                    return null;
            }
        }
    }
}
