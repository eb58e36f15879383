/*
 * Reads enum values from JSON leniently and writes them back as their names. A defined integer or
 * a case-insensitive member name maps to that member, and any other token falls back to a default
 * member.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK.JsonConverters
{
  public class EventTypeStringToEnumConverter : JsonConverter
  {
    public override bool CanConvert(Type type)
      => type != null && type.IsEnum;

    public override object ReadJson(JsonReader reader, Type enumType, object existingValue, JsonSerializer serializer)
    {
      var names = Enum.GetNames(enumType);

      // Matches the declared names with ordinal, case-insensitive comparison and returns the
      // declared spelling, so Enum.Parse always gets an exact name; null when nothing matches.
      string FirstString(string value) => names.FirstOrDefault(x => string.Equals(x, value, StringComparison.OrdinalIgnoreCase));

      var parsed = reader.TokenType switch
      {
        JsonToken.Integer =>
          Enum.GetValues(enumType).Cast<int>().Contains(Convert.ToInt32(reader.Value))
            ? Enum.Parse(enumType, Convert.ToInt32(reader.Value).ToString())
            : null,
        JsonToken.String =>
          reader.Value?.ToString() is { } t && string.IsNullOrEmpty(t) is false && FirstString(t) is { } s
            ? Enum.Parse(enumType, s)
            : null,
        _ =>
          null
      };

      if (parsed != null)
      {
        return parsed;
      }

      // Fallback for unmatched values and other token types: the member named like
      // EventType.Unknown (ignoring case) if this enum has one, otherwise the first declared name.
      var unknown = FirstString(EventType.Unknown.ToString()) ?? names.First();
      return Enum.Parse(enumType, unknown);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      // Writes the member name as a string, which the string branch of ReadJson reads back.
      writer.WriteValue(value?.ToString());
    }
  }
}
