/*
 * Converts JSON objects to string-keyed dictionaries and back. Each key goes through the
 * serializer's naming strategy in both directions, and each value goes through the serializer
 * itself. Reading always builds a new Dictionary<string, object>, whatever type was requested.
 * Writing accepts any non-generic IDictionary and writes JSON null for anything else.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK.JsonConverters;

public class CamelCaseDictionaryConverter : JsonConverter
{
    public override bool CanConvert(System.Type objectType)
    {
        return typeof(IDictionary<string, object>).IsAssignableFrom(objectType) ||
               objectType == typeof(Dictionary<string, object>);
    }

    public override object ReadJson(JsonReader reader,
        System.Type objectType,
        object existingValue,
        JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
            return null;

        var dict = new Dictionary<string, object>();
        var obj  = JObject.Load(reader);

        foreach (var prop in obj.Properties())
        {
            // Keys pass through the naming strategy's dictionary-key rule. If two JSON names map
            // to the same key, the indexer lets the later property overwrite the earlier one.
            var propName = serializer.GetDictionaryKeyViaNamingStrategy(prop.Name);
            dict[propName] = prop.Value.ToObject<object>(serializer);
        }

        return dict;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        var dict = value as IDictionary;
        if (dict == null)
        {
            writer.WriteNull();
            return;
        }

        writer.WriteStartObject();
        foreach (DictionaryEntry entry in dict)
        {
            // Entries whose key is not a string are left out of the output.
            if (entry.Key is not string originalKey)
                continue;

            var transformedKey = serializer.GetPropertyNameViaNamingStrategy(originalKey);
            writer.WritePropertyName(transformedKey);
            serializer.Serialize(writer, entry.Value);
        }

        writer.WriteEndObject();
    }
}
