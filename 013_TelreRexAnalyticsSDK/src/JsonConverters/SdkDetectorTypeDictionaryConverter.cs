/*
 * Reads a JSON object into a dictionary keyed by an enum. Each property name is parsed
 * case-insensitively as an enum member, and names that do not parse are filed under a fallback key
 * chosen by the subclass. The two concrete classes use AnalyticsDetectorType with Unknown as the
 * fallback and differ only in value type. Writing is not supported.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK.JsonConverters;

public class SdkDetectorTypeDictionaryConverter : SdkDictionaryConverter<AnalyticsDetectorType, int>
{
    protected override AnalyticsDetectorType FallbackValue => AnalyticsDetectorType.Unknown;
}

public class SdkDetectorTypeWithDescriptionDictionaryConverter : SdkDictionaryConverter<AnalyticsDetectorType, DetectorDescription>
{
    protected override AnalyticsDetectorType FallbackValue => AnalyticsDetectorType.Unknown;
}

public abstract class SdkDictionaryConverter<TKey, TValue> : JsonConverter where TKey : struct
{
    protected abstract TKey FallbackValue { get; }

    public override bool CanConvert(Type objectType)
    {
        return typeof(IDictionary<TKey, TValue>).IsAssignableFrom(objectType) ||
               objectType == typeof(Dictionary<TKey, TValue>);
    }

    public override object ReadJson(JsonReader reader,
        Type objectType,
        object existingValue,
        JsonSerializer serializer)
    {
        var dict = new Dictionary<TKey, TValue>();
        var obj  = JObject.Load(reader);

        foreach (var prop in obj.Properties())
        {
            // The value is converted without the calling serializer, so that serializer's
            // converters and settings do not apply to it.
            var val = prop.Value.ToObject<TValue>();
            // Enum.TryParse also accepts numeric text, so "7" yields the member with value 7 even
            // if none is defined. All unparsed names share the fallback key, so with two unknown
            // names only the later value remains.
            if (Enum.TryParse(prop.Name, true, out TKey key))
            {
                dict[key] = val;
            }
            else
            {
                // put under the fallback key
                dict[FallbackValue] = val;
            }
        }

        return dict;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }
}
