/*
 * Chooses the concrete settings class for a detector settings object from a discriminator
 * property. The full-settings name is tried first and the draw-settings name second, each exactly
 * or with a lower-case first letter. A recognised full-settings type is deserialized into its
 * registered class; an unrecognised one becomes an UnknownDetectorSettings that keeps the raw
 * fields. An unresolvable draw-settings type gives null, and an object with neither property
 * throws.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TelreRex.Analytics.SDK.JsonConverters;

public class SdkDetectorTypesReadConverter : JsonConverter
{
    public override bool CanWrite => false;
    public override bool CanRead  => true;

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(DetectorSettings) || objectType == typeof(DrawableDetectorSettings);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }

    public override object ReadJson(JsonReader reader,
        Type objectType,
        object existingValue,
        JsonSerializer serializer)
    {
        var obj = JObject.Load(reader);

        // Try to get either the DetectorType or SettingsName
        var typeToken = obj.GetObject(DetectorHelper.FullSettings.MappingName);
        if (typeToken != null)
        {
            var typeName = typeToken.Value<string>();
            if (!Enum.TryParse(typeName, true, out AnalyticsDetectorType detectorType))
            {
                detectorType = AnalyticsDetectorType.Unknown;
            }

            // Unknown is sent to the generic path below even if it has a registered class.
            if (detectorType != AnalyticsDetectorType.Unknown && DetectorHelper.FullSettings.TryGetType(detectorType, out var type))
                return obj.ToObject(type, serializer);

            var engine   = string.Empty;
            var sensitivity = 0.0f;
            var values = new Dictionary<string, object>();

            // For example, {type: "Foo", Engine: "x", Sensitivity: 0.5, Zone: 3} gives Engine "x",
            // Sensitivity 0.5, RealDetectorType "Foo", and a Values dictionary holding only Zone.
            foreach (var kv in obj)
            {
                // This comparison is exact and case-sensitive, while GetObject above also accepts
                // a lower-case first letter. A discriminator found that way is not skipped and
                // ends up in Values.
                if (kv.Key.Equals(DetectorHelper.FullSettings.MappingName))
                    continue; // skip the discriminator
                if (kv.Key.Equals("Engine", StringComparison.CurrentCultureIgnoreCase))
                    engine = kv.Value?.ToString();
                else if (kv.Key.Equals("Sensitivity", StringComparison.CurrentCultureIgnoreCase))
                    sensitivity = (kv.Value ?? 0.0f).Value<float>();
                else
                    values[kv.Key] = kv.Value?.ToObject<object>(serializer);
            }

            return new UnknownDetectorSettings
            {
                Engine           = engine,
                Sensitivity      = sensitivity,
                RealDetectorType = typeName,
                Values           = values
            };
        }

        var drawableTypeToken = obj.GetObject(DetectorHelper.DrawSettings.MappingName);
        if (drawableTypeToken != null)
        {
            var drawableTypeName = drawableTypeToken.Value<string>();
            if (string.IsNullOrEmpty(drawableTypeName))
                return null;
            if (!Enum.TryParse(drawableTypeName, true, out AnalyticsDetectorType drawableDetectorType))
                return null;
            if (!DetectorHelper.DrawSettings.TryGetType(drawableDetectorType, out var type))
                return null;
            return obj.ToObject(type, serializer);
        }

        // Reached only when neither discriminator property is present, in either spelling.
        throw new KeyNotFoundException("Key \"SettingsName\" or \"DetectorType\" not found");
    }
}
