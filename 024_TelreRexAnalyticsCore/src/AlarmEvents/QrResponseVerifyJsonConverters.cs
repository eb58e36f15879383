/*
 * Reads QR verification responses in three JSON layouts into a QrVerificationData, with one
 * converter per layout; each ignores fields it does not know. The shared base makes the converters
 * read-only: CanWrite is false, so Newtonsoft serializes with its default writer and never reaches
 * WriteJson that way. Every ReadJson returns a new object, possibly empty, instead of null when
 * the token is null or the expected structure is absent, so callers always get an instance. Date
 * fields go through DateTime.Parse, and its format errors are not caught here, so they propagate
 * out of the converter.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TelreRex.Analytics.Core.AlarmEvents
{
    public abstract class QrResponseJsonConverter : JsonConverter
    {
        private readonly Type[] _types;

        protected QrResponseJsonConverter()
        {
            // _types holds the single type that CanConvert checks these converters against.
            _types = [typeof(QrVerificationData)];
        }

        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return _types.Any(t => t == objectType || (t.IsInterface || t.IsAbstract));
        }

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            // Reached only by a direct call, because CanWrite is false.
            throw new NotSupportedException();
        }

        public abstract override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer);
    }

    public class QrResponseVerifyV1JsonConverter : QrResponseJsonConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object? existingValue,
            JsonSerializer serializer)
        {
            // A JSON null yields an empty result rather than null, as in the other converters.
            if(reader.TokenType == JsonToken.Null) return new QrVerificationData();
            var jsonObject = JObject.Load(reader);
            // Flattening to a dictionary leaves nested objects and arrays as JToken values, so
            // their ToString below gives JSON text rather than a field value.
            var fields = jsonObject.ToObject<Dictionary<string, object?>>();
            if(fields == null) return new QrVerificationData();
            var result = new QrVerificationData();
            foreach (var jsonProperty in fields)
            {
                // Null fields are skipped and keep the defaults of a fresh QrVerificationData.
                if(jsonProperty.Value == null) continue;
                var value = jsonProperty.Value.ToString();
                // Keys are lowered before matching, so "ExpiredAt", "expiredAt" and "EXPIREDAT"
                // all land in the expiredat case; unknown keys are ignored.
                switch (jsonProperty.Key.ToLower())
                {
                    case "unrz":
                        result.CodeNumber = value!;
                        break;
                    case "expiredat":
                        result.ExpiredAt = DateTime.Parse(value!);
                        break;
                    case "fio":
                        result.SurName = value!;
                        break;
                    case "birthdate":
                        result.BirthDate = DateTime.Parse(value!);
                        break;
                    // This layout carries the passport under "doc", while the later layouts use a
                    // "passport" attribute.
                    case "doc":
                        result.Passport = value!;
                        break;
                }
            }

            return result;
        }
    }

    public class QrResponseVerifyV3JsonConverter : QrResponseJsonConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object? existingValue,
            JsonSerializer serializer)
        {
            if(reader.TokenType == JsonToken.Null) return new QrVerificationData();
            var jsonObject = JObject.Load(reader);
            var fields = jsonObject.ToObject<Dictionary<string, object?>>();
            if(fields == null) return new QrVerificationData();
            var result = new QrVerificationData();
            foreach (var jsonProperty in fields)
            {
                // Matching is again case-insensitive, but each case checks the value's CLR type
                // instead of calling ToString, so a number under "certid" is ignored.
                switch (jsonProperty.Key.ToLower())
                {
                    case "certid":
                        if(jsonProperty.Value is string certId) result.CodeNumber = certId;
                        break;
                    // Newtonsoft by default turns ISO-style date strings into DateTime while
                    // loading, so the value may arrive either as a string to parse or as a ready
                    // DateTime.
                    case "expiredat":
                        if(jsonProperty.Value is string expiredAt) result.ExpiredAt = DateTime.Parse(expiredAt);
                        else if(jsonProperty.Value is DateTime expiredAtDate) result.ExpiredAt = expiredAtDate;
                        break;
                    // A non-array "attrs" ends parsing at once: fields read so far are returned,
                    // and keys later in the dictionary are not visited.
                    case "attrs":
                        if(jsonProperty.Value is not JArray attrs)
                            return result;
                        foreach (var attr in attrs)
                        {
                            // Each attribute is an object such as {"type":"fio","value":"..."}.
                            // Entries without "type" are skipped, and the type is lowered so that
                            // "BirthDate" matches birthdate.
                            var type = attr["type"];
                            if(type == null) continue;
                            var typeValue = attr["value"]!.ToString();
                            switch (type.ToString().ToLower())
                            {
                                case "fio":
                                    result.SurName = typeValue;
                                    break;
                                case "birthdate":
                                    result.BirthDate = DateTime.Parse(typeValue);
                                    break;
                                case "passport":
                                    result.Passport = typeValue;
                                    break;
                                
                            }
                        }

                        break;
                }
            }

            return result;
        }
    }

    public class QrResponseVerifyV4JsonConverter : QrResponseJsonConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object? existingValue,
            JsonSerializer serializer)
        {
            if(reader.TokenType == JsonToken.Null) return new QrVerificationData();
            var jsonObject = JObject.Load(reader);
            // This layout wraps the data in an "items" array, and only its first element is read;
            // a missing or empty array gives an empty result.
            var jsonItemObject = jsonObject["items"]?.ToObject<Dictionary<string, object?>[]>()?.FirstOrDefault();
            if(jsonItemObject == null) return new QrVerificationData();
            // After the dictionary conversion "attrs" still holds a JToken, so it is converted to
            // an array of dictionaries and stored back; the cast in the "attrs" case below depends
            // on this step.
            if (jsonItemObject.ContainsKey("attrs"))
            {
                var badCast = jsonItemObject["attrs"]!;
                var attrs = (badCast as JToken)?.ToObject<Dictionary<string, object?>[]>();
                jsonItemObject["attrs"] = attrs!;
            }
            var result = new QrVerificationData();
            foreach (var jsonProperty in jsonItemObject)
            {
                // Unlike the other layouts, keys here and attribute types below are matched
                // case-sensitively, so only "expiredAt" and "birthDate" spelled exactly that way
                // are read.
                switch (jsonProperty.Key)
                {
                    case "unrzFull":
                        result.CodeNumber = (string)jsonProperty.Value!;
                        break;
                    case "expiredAt":
                        result.ExpiredAt = DateTime.Parse(jsonProperty.Value!.ToString()!);
                        break;
                    case "attrs":
                        var attributes = (Dictionary<string, object?>[])jsonProperty.Value!;
                        // Example: an item
                        // {"unrzFull":"A1","attrs":[{"type":"passport","value":"P2"}]} yields
                        // CodeNumber "A1" and Passport "P2".
                        foreach (var attribute in attributes)
                        {
                            var typeValue = attribute["value"]!.ToString();
                            if(typeValue == null) continue;
                            switch (attribute["type"])
                            {
                                case "fio":
                                    result.SurName = typeValue;
                                    break;
                                case "birthDate":
                                    result.BirthDate = DateTime.Parse(typeValue);
                                    break;
                                case "passport":
                                    result.Passport = typeValue;
                                    break;
                                
                            }
                        }
                        break;
                }
            }

            return result;
        }
    }
}
