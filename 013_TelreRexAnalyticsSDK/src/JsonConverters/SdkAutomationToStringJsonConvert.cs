/*
 * Deserializes polymorphic SDK types by reading a discriminator property from the JSON object,
 * turning it into a key, and looking up the concrete type to build. The base class drives this in
 * ReadJson through the abstract Parse and GetEventType. Each subclass names the discriminator
 * property through VariableName and the base type through T. String-keyed converters use the key
 * as given, and the event converter parses it into EventType. All of these converters only read:
 * CanWrite is false and WriteJson throws.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TelreRex.Analytics.SDK.JsonConverters
{
    public abstract class BaseSdkTypesConverter<T, T1> : JsonConverter, IEventObjectCreator<T1>
    {
        public override bool CanWrite { get; } = false;
        
        public abstract string VariableName { get; set; }
        
        public abstract Type? GetEventType(T1 name);
        public abstract T1 Parse(string name);

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            JObject jObj = JObject.Load(reader);
            // A missing property or a null value leaves evt null, and the converter then returns
            // null.
            string? evt = jObj[VariableName]?.Value<string>();

            if (evt == null)
                return null;

            try
            {
                T1 name = Parse(evt);
                Type? t = GetEventType(name);
                return jObj.ToObject(t, serializer);
            }
            catch (Exception)
            {
                // Any exception from parsing, type lookup or deserialization is caught, so bad
                // input yields null rather than an error.
                return null;
            }
        }


        public override bool CanConvert(Type objectType)
        {
            // Only interfaces and abstract types assignable to T are claimed. The concrete type
            // passed to ToObject is therefore deserialized normally without re-entering this
            // converter.
            if (objectType.IsInterface || objectType.IsAbstract)
            {
                return typeof(T).IsAssignableFrom(objectType);
            }

            return false;
        }

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }

    public class SdkStringToTypeConverter<T> : BaseSdkTypesConverter<T, string>
    {
        public override Type? GetEventType(string name)
        {
            // The bool result of the lookup is ignored; whatever t holds is returned and passed on
            // to ToObject.
            FactoryTypeConverter.TryGetEventType(name, out Type? t);
            return t;
        }

        public override string Parse(string name) => name;

        /// <summary>
        /// This has no default, so each subclass supplies the name of its discriminator property.
        /// </summary>
        public override string VariableName { get; set; }
    }

    public class SdkEventTypesConverter : BaseSdkTypesConverter<AnalyticsEvent, EventType>
    {

        public override EventType Parse(string name)
        {
            // This Enum.Parse overload is case-sensitive and throws on an unknown name, which
            // ReadJson catches and turns into null. For example, "event": "Foo" with no Foo member
            // yields null, while a numeric string such as "3" parses as that value.
            return (EventType) Enum.Parse(typeof(EventType), name);
        }

        public override Type? GetEventType(EventType eventType)
        {
            FactoryTypeConverter.TryGetEventType(eventType, out Type? t);
            return t;
        }

        public override string VariableName { get; set; } = "event";
    }

    public class SdkObjectTypesConverter : SdkStringToTypeConverter<BaseAnalyticsObject>
    {
        public override string VariableName { get; set; } = "object";
    }

    public class SdkAlarmEventRealtimeTypesConverter : SdkStringToTypeConverter<AlarmEvent>
    {
        public override string VariableName { get; set; } = "event_type";
    }
    
    public class SdkServiceEventTypesConverter : SdkStringToTypeConverter<ServiceEvent>
    {
        public override string VariableName { get; set; } = "event";
    }
    
    public class SdkCompoundEventTypesConverter : SdkStringToTypeConverter<CompoundEvent>
    {
        public override string VariableName { get; set; } = "event";
    }
    public class SdkSettingsTypesConverter : SdkStringToTypeConverter<BaseServerSettingsResponse>
    {
        public override string VariableName { get; set; } = "derivedType";
    }
}
