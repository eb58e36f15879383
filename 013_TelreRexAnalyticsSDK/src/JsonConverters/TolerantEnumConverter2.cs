/*
 * Reads and writes enum values as JSON strings, tolerating unrecognised input. Per enum type,
 * InitMap builds two lookup tables on first use: names to values, and values to names. ReadJson
 * and WriteJson both call it before FromValue or ToValue index into those tables. The tables live
 * in per-thread dictionaries, so each thread builds its own copy the first time it meets a type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK.JsonConverters
{
    public class TolerantEnumConverter2 : JsonConverter
    {
        public string UnknownValue { get; set; } = "Unknown";

        /// <summary>
        /// Accepts both a plain enum type and its Nullable&lt;T&gt; wrapper.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            var realType = IsNullableType(objectType) ? Nullable.GetUnderlyingType(objectType) : objectType;
            return realType.IsEnum;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var isNullable = IsNullableType(objectType);
            var enumType = isNullable ? Nullable.GetUnderlyingType(objectType) : objectType;
            
            // Must run before FromValue, which indexes the map directly and would throw for an
            // unmapped type.
            InitMap(enumType);

            // String tokens are matched without regard to case, against both EnumMember values and
            // member names.
            if (reader.TokenType == JsonToken.String)
            {
                var value = reader.Value.ToString();
                var resultValue = FromValue(enumType, value);
                if (resultValue != null)
                    return resultValue;
            }

            if (reader.TokenType == JsonToken.Integer)
            {
                int numericValue = Convert.ToInt32(reader.Value);
                if (((int[])Enum.GetValues(enumType)).Contains(numericValue))
                    return Enum.Parse(enumType, numericValue.ToString());
            }
            
            // for non-nullable types, return an "Unknown" value if present
            // or fail if it's not
            if (isNullable == false)
            {
                var unknownValue = Enum.GetNames(enumType).FirstOrDefault(n => string.Equals(n, UnknownValue, StringComparison.OrdinalIgnoreCase));
                if (unknownValue == null)
                    throw new JsonSerializationException(
                        $"Unable to parse '{reader.Value}' to enum {enumType}. Consider adding Unknown as fail-back value.");

                return Enum.Parse(enumType, unknownValue);
            }

            // Nullable targets get null instead of a fallback member.
            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var enumType = value.GetType();
            InitMap(enumType);

            // The value is always written as a string, never as a number. The boxed value keys the
            // per-type map.
            var valueString = ToValue(enumType, value);
            writer.WriteValue(valueString);
        }

        private static bool IsNullableType(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        private void InitMap(Type enumType)
        {
            // Only the from-map is checked, since both maps are stored together at the end.
            if (_fromValueMap.Value.ContainsKey(enumType))
                return;

            // Example: for a member Red marked [EnumMember(Value = "red-ish")], "RED-ISH" and
            // "red" both read as Red, but Red writes as "red-ish".
            var fromValueMap = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
            var toValueMap = new Dictionary<object, string>();

            var members = enumType.GetFields(BindingFlags.Public | BindingFlags.Static);
            foreach (var member in members)
            {
                var memberName = member.Name;
                var enumValue = Enum.Parse(enumType, memberName);

                var attr = member.GetCustomAttribute<EnumMemberAttribute>();
                if (attr != null)
                {
                    var attrValueName = attr.Value;
                    fromValueMap[attrValueName] = enumValue;
                    toValueMap[enumValue] = attrValueName;
                }
                else
                {
                    // When two members share a value, the field handled later overwrites the
                    // earlier name here.
                    toValueMap[enumValue] = memberName;
                }

                // add also enum value itself
                fromValueMap[memberName] = enumValue;
            }

            _fromValueMap.Value[enumType] = fromValueMap;
            _toValueMap.Value[enumType] = toValueMap;

        }

        private string ToValue (Type enumType, object obj)
        {
            // Throws KeyNotFoundException if the value matches no declared member.
            return _toValueMap.Value[enumType][obj];
        }

        private object FromValue(Type enumType, string value)
        {
            var map = _fromValueMap.Value[enumType];
            // Returning null lets ReadJson fall through to its integer and fallback handling.
            if (map.ContainsKey(value) == false) 
                return null;

            return map[value];
        }

        private ThreadLocal<Dictionary<Type, Dictionary<string, object>>> _fromValueMap = new ThreadLocal<Dictionary<Type, Dictionary<string, object>>>(() => new Dictionary<Type, Dictionary<string, object>>());
        private ThreadLocal<Dictionary<Type, Dictionary<object, string>>> _toValueMap = new ThreadLocal<Dictionary<Type, Dictionary<object, string>>>(() => new Dictionary<Type, Dictionary<object, string>>());
    }
}
