/*
 * Writes a PointF as a single JSON string "X, Y" using invariant-culture numbers. It reads that
 * string back by passing the token's text to the shared point parser.
 */
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;

namespace TelreRex.Analytics.SDK.JsonConverters;

/// <summary>Point converter class.</summary>
public class PointFConverter : JsonConverter
{
    /// <inheritdoc cref="JsonConverter.CanConvert" />
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(PointF);
    }

    /// <inheritdoc cref="JsonConverter.WriteJson" />
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        var point  = (PointF)value;
        // Invariant culture keeps the decimal separator a dot, so (1.5, 2) becomes "1.5, 2" even
        // on machines that use a comma.
        var result = new JValue($"{point.X.ToString(CultureInfo.InvariantCulture)}, {point.Y.ToString(CultureInfo.InvariantCulture)}");
        result.WriteTo(writer);
    }

    /// <inheritdoc cref="JsonConverter.ReadJson" />
    public override object ReadJson(JsonReader    reader,
        Type          objectType,
        object        existingValue,
        JsonSerializer serializer)
    {
        // For a string token, ToString returns the unquoted text that the parser expects.
        var pointStr = JToken.Load(reader).ToString();
        return Converters.ConvertToPointF(pointStr);
    }
}
