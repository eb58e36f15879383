/*
 * Writes a SizeF as one JSON string "Width, Height" with invariant-culture numbers and reads it
 * back through the shared size parser. RectangleF uses the same format for its Size part.
 */
using System;
using System.Drawing;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TelreRex.Analytics.SDK.JsonConverters;

/// <summary>
/// Size converter class.
/// </summary>
// ReSharper disable once InconsistentNaming
public class SizeFConverter : JsonConverter
{
    /// <inheritdoc cref="JsonConverter.CanConvert" />
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(SizeF);
    }

    /// <inheritdoc cref="JsonConverter.WriteJson" />
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        var size   = (SizeF)value;
        // A size of 3.5 by 2 becomes "3.5, 2", with a dot as the decimal separator on every
        // machine.
        var result = new JValue($"{size.Width.ToString(CultureInfo.InvariantCulture)}, {size.Height.ToString(CultureInfo.InvariantCulture)}");
        result.WriteTo(writer);
    }

    /// <inheritdoc cref="JsonConverter.ReadJson" />
    public override object ReadJson(JsonReader    reader,
        Type          objectType,
        object        existingValue,
        JsonSerializer serializer)
    {
        // For a string token, ToString gives the unquoted text that the size parser expects.
        var pointStr = JToken.Load(reader).ToString();
        return Converters.ConvertToSizeF(pointStr);
    }
}
