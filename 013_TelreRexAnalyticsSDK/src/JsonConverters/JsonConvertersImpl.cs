/*
 * Provides two Newtonsoft.Json converters. One stores a float array as its raw in-memory bytes,
 * passes them through Deflate.Compress and writes them as a single value, and it reads such a
 * base64 string back through Deflate.Decompress into floats. The other writes detector and
 * drawable detector settings as one JSON object. That object's first property names the concrete
 * settings type, and the properties the serializer produces for the value follow it. That
 * converter cannot read.
 */
using System;
using System.IO.Compression;
using System.Runtime.InteropServices;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TelreRex.Analytics.SDK.JsonConverters
{
    public class DeflateFloatArrayConverter : JsonConverter {
        public override bool CanConvert(Type objectType) => objectType == typeof(float[]);
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var floatArray = value as float[];
            if (floatArray == null) { writer.WriteNull(); return; }

            // Reinterprets the floats as bytes in memory order, four per float, so 3 floats become
            // 12 bytes; the byte order is that of the running machine.
            var src = ConvertTo<float, byte>(floatArray);
            var compressed = Deflate.Compress(src);

            // Newtonsoft writes a byte array value as a base64 string, which is the form ReadJson
            // decodes.
            writer.WriteValue(compressed);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Any non-string token, such as a JSON null, yields null instead of an array.
            if (reader.TokenType != JsonToken.String) return null;
            var jsonStringValue = (string)reader.Value;
            if (jsonStringValue == null) return null;
            
            var compressed = Convert.FromBase64String(jsonStringValue);
            var bytes = Deflate.Decompress(compressed);

            return ConvertTo<byte, float>(bytes);
        }
        
        /// <summary>
        /// Copies the source array's bytes into a new array of the destination type. The element
        /// count is the total byte count divided by the destination size, so 12 bytes read back as
        /// 3 floats. Both arrays are pinned so the GC cannot move them during the raw copy, and the
        /// handles are freed even if the copy throws.
        /// </summary>
        private static unsafe TDst[] ConvertTo<TSrc, TDst>(TSrc[] srcArray)
            where TSrc: struct
            where TDst: struct {
            var sizeOfDst = Marshal.SizeOf<TDst>();

            var sizeOfSrc = Marshal.SizeOf<TSrc>();
            var byteCount = srcArray.Length * sizeOfSrc;
            var dstItemsCount = byteCount / sizeOfDst;
            var dstArray = new TDst[dstItemsCount];
            
            var src = GCHandle.Alloc(srcArray, GCHandleType.Pinned);
            var dst = GCHandle.Alloc(dstArray, GCHandleType.Pinned);
            try {
                Buffer.MemoryCopy(
                    (void*)src.AddrOfPinnedObject(),
                    (void*)dst.AddrOfPinnedObject(),
                    byteCount,
                    byteCount);
            }
            finally {
                src.Free();
                dst.Free();
            }

            return dstArray;
        }
    }

    /// <summary>
    /// This class is needed for correct settings processing. Consider this example:
    /// defined class (settings) A inherits class B (parameters), which in turn inherits class C (parameters).
    /// We need to send class A for all fields.
    /// With standard serialization, we errorly only serialized the fields defined in class A and did not process class B.
    /// Thus, serialization will not be performed correctly.
    /// </summary>
    public class SdkDetectorTypesWriteConverter : JsonConverter {
        public override bool CanRead => false;
        public override bool CanWrite => true;

        public override bool CanConvert(Type objectType) =>
            typeof(DetectorSettings).IsAssignableFrom(objectType) ||
            typeof(DrawableDetectorSettings).IsAssignableFrom(objectType);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var valueType = value.GetType();
            var jObject = new JObject();

            // The discriminator is written only when a mapping exists. An unknown detector writes
            // its RealDetectorType text instead of the enum name, and a value with no
            // full-settings mapping falls through to the drawable mapping.
            if (typeof(DetectorSettings).IsAssignableFrom(valueType) &&
                DetectorHelper.FullSettings.TryGetType(valueType, out var analyticsType)) {
                if (analyticsType == AnalyticsDetectorType.Unknown && value is UnknownDetectorSettings unknownSettings)
                    jObject.AddFirst(new JProperty(DetectorHelper.FullSettings.MappingName, unknownSettings.RealDetectorType));
                else
                    jObject.AddFirst(new JProperty(DetectorHelper.FullSettings.MappingName, analyticsType.ToString()));
            }
            else {
                if (DetectorHelper.DrawSettings.TryGetType(valueType, out var drawType))
                    jObject.AddFirst(new JProperty(DetectorHelper.DrawSettings.MappingName, drawType.ToString()));
            }

            // Removing this converter stops JToken.FromObject below from dispatching the same
            // value back here and recursing. The finally block adds it back only if it was
            // actually in the list.
            var removedFromConverters = serializer.Converters.Remove(this);
            try {
                var camelCaseDictionaryConverter = new CamelCaseDictionaryConverter();
                serializer.Converters.Add(camelCaseDictionaryConverter);
                
                if (value is UnknownDetectorSettings unknownDetectorSettings) {
                    jObject.Add(serializer.GetPropertyNameViaNamingStrategy(nameof(UnknownDetectorSettings.Engine)), unknownDetectorSettings.Engine);
                    jObject.Add(serializer.GetPropertyNameViaNamingStrategy(nameof(UnknownDetectorSettings.Sensitivity)), unknownDetectorSettings.Sensitivity);

                    // The Values object is flattened: its properties become top-level siblings of
                    // engine and sensitivity, and JObject.Add rejects a name already present.
                    var valuesObj = JToken.FromObject(unknownDetectorSettings.Values, serializer);
                    foreach (var child in valuesObj.Children())
                        jObject.Add(child);
                    
                    jObject.WriteTo(writer);
                }
                else {
                    // Appending after AddFirst keeps the discriminator as the first property of
                    // the written object.
                    var children = JToken.FromObject(value, serializer).Children();
                    foreach (var jToken in children) jObject.Add(jToken);

                    jObject.WriteTo(writer);
                }
                serializer.Converters.Remove(camelCaseDictionaryConverter);
            }
            finally {
                if (removedFromConverters)
                    serializer.Converters.Add(this);
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
            throw new NotSupportedException();
    }
}
