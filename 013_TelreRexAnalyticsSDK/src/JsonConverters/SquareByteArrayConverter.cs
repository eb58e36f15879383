/*
 * Serializes two-dimensional byte arrays as a JSON object holding the flattened bytes, passed
 * through Deflate.Compress and Base64-encoded, plus the two dimensions. ReadJson reverses those
 * steps. It checks the decompressed length against the dimensions before copying the bytes back
 * into a new array.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TelreRex.Analytics.SDK.JsonConverters
{
  public class SquareByteArrayConverter : JsonConverter
  {
    private const string SquareArrayDataPropertyName   = "Data";
    private const string SquareArrayWidthPropertyName  = "Width";
    private const string SquareArrayHeightPropertyName = "Height";

    public override bool CanConvert(Type objectType)
    {
      return objectType == typeof(byte[,]);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      var jsonObject = new JObject();

      if (value is byte[,] arr)
      {
        // BlockCopy copies the array's storage in row-major order, so element [i,j] lands at
        // i*GetLength(1)+j; a 2x3 array gives 6 bytes.
        var bytes = new byte[arr.Length];
        Buffer.BlockCopy(arr, 0, bytes, 0, arr.Length);

        var data   = JToken.FromObject(Convert.ToBase64String(Deflate.Compress(bytes)));
        var width  = JToken.FromObject(arr.GetLength(0));
        var height = JToken.FromObject(arr.GetLength(1));

        // AddFirst prepends, so adding Height, then Width, then Data yields the order Data, Width,
        // Height in the output.
        jsonObject.AddFirst(new JProperty(SquareArrayHeightPropertyName, height));
        jsonObject.AddFirst(new JProperty(SquareArrayWidthPropertyName, width));
        jsonObject.AddFirst(new JProperty(SquareArrayDataPropertyName, data));

        jsonObject.WriteTo(writer);
      }
      else if (serializer.NullValueHandling == NullValueHandling.Include)
      {
        // A value that is not a byte[,] writes null only when the serializer includes nulls;
        // otherwise nothing is written.
        writer.WriteNull();
      }
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
      JsonSerializer                           serializer)
    {
      // Any token other than an object, such as a JSON null, yields null.
      if (reader.TokenType != JsonToken.StartObject)
      {
        return null;
      }

      var obj = JObject.Load(reader);

      if (obj[SquareArrayDataPropertyName]   == null
       || obj[SquareArrayWidthPropertyName]  == null
       || obj[SquareArrayHeightPropertyName] == null)
      {
        return null;
      }

      var data   = obj[SquareArrayDataPropertyName].Value<string>();
      var width  = obj[SquareArrayWidthPropertyName].Value<int>();
      var height = obj[SquareArrayHeightPropertyName].Value<int>();

      var bytes = Deflate.Decompress(Convert.FromBase64String(data));

      // Rejects negative sizes or a product that differs from the byte count; the long multiply
      // keeps 65536x65536 from overflowing int before the comparison.
      if (width < 0 || height < 0 || (long)width * height != bytes.Length)
      {
        throw new JsonSerializationException(
          $"Square array dimensions {width}x{height} do not match data length {bytes.Length}.");
      }

      // Width becomes the first dimension, matching GetLength(0) in WriteJson, so the row-major
      // copy restores each element to its original index.
      var r = new byte[width, height];
      Buffer.BlockCopy(bytes, 0, r, 0, bytes.Length);

      return r;
    }
  }
}
