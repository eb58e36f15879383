/*
 * Holds two converters for System.Drawing values. A RectangleF becomes an object whose Location
 * and Size properties are each an invariant-culture "a, b" string. A Color becomes an "R, G, B"
 * string. Reading hands these strings to shared helper methods, so the written format and the
 * helpers' parsing must stay in step.
 */
using Newtonsoft.Json;
using System;
using System.Drawing;
using Newtonsoft.Json.Linq;

namespace TelreRex.Analytics.SDK.JsonConverters;

/// <summary>
    /// Rectangle converter class.
    /// </summary>
    public class RectangleFConverter : JsonConverter
    {
        /// <summary>
        /// Both property names are written verbatim and looked up case-sensitively on read. The
        /// serializer's naming strategy is not applied to them.
        /// </summary>
        private const string LocationLabel = "Location";
        private const string SizeLabel = "Size";
        /// <inheritdoc cref="JsonConverter.CanConvert" />
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(RectangleF);
        }

        /// <inheritdoc cref="JsonConverter.WriteJson" />
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var rect   = (RectangleF)value;
            var result = new JObject();
            var location = new JValue($"{rect.Location.X.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {rect.Location.Y.ToString(System.Globalization.CultureInfo.InvariantCulture)}");
            var size = new JValue($"{rect.Size.Width.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {rect.Size.Height.ToString(System.Globalization.CultureInfo.InvariantCulture)}");
            // AddFirst inserts at the front, so Size, added second, is written before Location. A
            // rectangle at (1, 2) sized 3 by 4 gives {"Size":"3, 4","Location":"1, 2"}.
            result.AddFirst(new JProperty(LocationLabel, location));
            result.AddFirst(new JProperty(SizeLabel, size));
            result.WriteTo(writer);
        }

        /// <inheritdoc cref="JsonConverter.ReadJson" />
        public override object ReadJson(JsonReader    reader,
            Type          objectType,
            object        existingValue,
            JsonSerializer serializer)
        {
            var jsonObject = JObject.Load(reader);

            // If either part is missing, the result is null rather than a default rectangle.
            if (jsonObject[LocationLabel] == null || jsonObject[SizeLabel] == null)
                return null;
            
            // Each part is read as a string and must be in the "a, b" form that WriteJson
            // produces.
            var locationString = jsonObject[LocationLabel].Value<string>();
            var sizeString = jsonObject[SizeLabel].Value<string>();

            var pointF =  Converters.ConvertToPointF(locationString);
            var sizeF = Converters.ConvertToSizeF(sizeString);

            return new RectangleF(pointF, sizeF);
        }
    }
    /// <summary> Color converter. </summary>
    public class ColorConverter : JsonConverter
    {
        /// <inheritdoc cref="JsonConverter.CanConvert" />
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Color);
        }

        /// <inheritdoc cref="JsonConverter.WriteJson" />
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var color  = (Color)value;
            // Only red, green and blue are written; alpha is not part of the output. Opaque red,
            // for example, writes "255, 0, 0".
            var result = new JValue($"{color.R.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {color.G.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {color.B.ToString(System.Globalization.CultureInfo.InvariantCulture)}");
            result.WriteTo(writer);
        }

        /// <inheritdoc cref="JsonConverter.ReadJson" />
        public override object ReadJson(JsonReader reader,
            Type objectType,
            object existingValue,
            JsonSerializer serializer)
        {
            // The token's text, unquoted for a string token, goes to the shared colour parser.
            var colorStr = JToken.Load(reader).ToString();
            return Converters.ConvertToColor(colorStr);
        }
    }
