/*
 * Serializes string values through PasswordProtector, so they are stored encrypted in JSON and
 * decrypted on load. If either step fails, the error is printed to the console and the text passes
 * through unchanged.
 */
using ConfigGUI.Services;
using Newtonsoft.Json;
using System;

namespace ConfigGUI.Model
{
    public class PasswordProtectJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            if (value == null)
                return;

            var valueString = value.ToString();

            try
            {
                // Empty strings are written as they are, without encryption.
                if (!string.IsNullOrEmpty(valueString))
                    valueString = PasswordProtector.Encrypt(valueString);
            }
            catch (Exception e)
            {
                // If encryption throws, the unencrypted text is serialized instead.
                Console.WriteLine(e);
            }

            serializer.Serialize(writer, valueString);
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue,
            JsonSerializer serializer)
        {
            // A JSON null token yields null rather than an empty string.
            if (reader.Value is null)
                return null;

            var result = string.Empty;

            var value = serializer.Deserialize(reader, objectType);

            if (value != null)
                result = value.ToString();

            if (string.IsNullOrEmpty(result))
                return result;

            try
            {
                result = PasswordProtector.Decrypt(result);
            }
            catch (Exception e)
            {
                // If decryption fails, the stored text is returned as read, so plain values still
                // load.
                Console.WriteLine(e);
            }

            return result;
        }

        public override bool CanConvert(Type objectType) => objectType == typeof(string);
    }
}
