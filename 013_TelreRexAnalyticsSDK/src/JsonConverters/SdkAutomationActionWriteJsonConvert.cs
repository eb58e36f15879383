/*
 * Writes automation actions with a leading "ActionType" discriminator and reads them back by that
 * discriminator. The write converter claims types derived from AutomationAction, and the read
 * converter claims only AutomationAction itself. Because of this split, each converter can hand
 * the concrete type to normal serialization without picking itself up again. Only RaiseEventAction
 * has a discriminator name, so any other action is written without "ActionType" and reads back as
 * null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;

namespace TelreRex.Analytics.SDK.JsonConverters
{
    public class SdkAutomationActionWriteConverter : JsonConverter
    {
        /// <summary>
        /// Maps concrete action types to the discriminator name that is written; a type not listed
        /// here gets no ActionType property.
        /// </summary>
        private static readonly Dictionary<Type, string> TypeMap = new Dictionary<Type, string>
        {
            {typeof(RaiseEventAction), "RaiseEventAction"}
        };

        public override bool CanRead { get; } = false;
        public override bool CanWrite { get; } = true;

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            Type runtimeType = value.GetType();
            var jChild = new JObject();

            // AddFirst places the discriminator ahead of the properties copied in below.
            if (TypeMap.TryGetValue(runtimeType, out var actionType))
                jChild.AddFirst(new JProperty("ActionType", actionType));

            // The converter removes itself so JToken.FromObject serializes the value normally
            // instead of calling WriteJson again without end. The finally block re-adds it only if
            // the removal succeeded, even when serialization throws.
            var removed = serializer.Converters.Remove(this);
            try
            {
                JToken jActionBase = JToken.FromObject(value, serializer);

                foreach (var actionChild in jActionBase.Children())
                    jChild.Add(actionChild);
                
                jChild.WriteTo(writer);
            }
            finally
            {
                if (removed)
                    serializer.Converters.Add(this);
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object? existingValue,
            JsonSerializer serializer) => throw new NotSupportedException();

        /// <summary>
        /// Excludes the base type, which the read converter handles, and claims every type derived
        /// from AutomationAction.
        /// </summary>
        public override bool CanConvert(Type objectType) => objectType != typeof(AutomationAction)
                                                            && typeof(AutomationAction).IsAssignableFrom(objectType);
    }


    public class SdkAutomationActionReadConverter : JsonConverter
    {
        public override bool CanRead { get; } = true;
        public override bool CanWrite { get; } = false;

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            JObject jObject = JObject.Load(reader);
            JToken? jType = jObject.GetObject("ActionType");

            if (jType == null)
                return null;
            
            switch (jType.Value<string>())
            {
                case "RaiseEventAction":
                    // RaiseEventAction does not match this converter's CanConvert, so ToObject
                    // deserializes it normally instead of recursing here.
                    return jObject.ToObject<RaiseEventAction>(serializer);
            }

            // An unrecognized ActionType value yields null rather than an exception.
            return null;          
        }

        public override bool CanConvert(Type objectType) => objectType == typeof(AutomationAction);
    }
}
