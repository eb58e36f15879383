/*
 * Picks one of two migration-failure classes from the "object_type" field, read exactly or with a
 * lower-case first letter. A missing field or an unlisted name gives null rather than an
 * exception. Writing is not supported.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace TelreRex.Analytics.SDK.JsonConverters;

public class SdkMigrationFailedObjectReadConverter : JsonConverter
{
    public override bool CanRead => true;

    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(MigrationFailedObject);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        var obj = JObject.Load(reader);

        var typeToken = obj.GetObject("object_type");
        if (typeToken == null)
            return null;

        var typeName = typeToken.Value<string>();

        // Names must match exactly, including case. The whole object, object_type included, is
        // deserialized into the chosen class.
        switch (typeName)
        {
            case "FaceObjectMigrationFailed":
                return obj.ToObject<FaceObjectMigrationFailed>(serializer);
            case "PersonObjectMigrationFailed":
                return obj.ToObject<PersonObjectMigrationFailed>(serializer);
        }

        return null;
    }
}
