/*
 * Supplies System.Text.Json metadata and fast write paths for WatermarkConfig, JobError,
 * JobErrorCode and JobResponseV1 so they can be handled without reflection-based member discovery.
 * Each Create_ method first lets a converter registered on the options take over the type;
 * otherwise it builds object or value metadata from a property initializer, a constructor delegate
 * and a serialize handler. The property initializers return JsonPropertyInfo arrays with typed
 * getter and setter lambdas. The serialize handlers write straight to a Utf8JsonWriter using the
 * PropName_ values. Every resulting type info is stamped with this context as its originating
 * resolver.
 */
#pragma warning disable CS0162 // Unreachable code detected
#pragma warning disable CS0219 // Variable assigned but never used
#pragma warning disable CS8606 // Possible null reference assignment to iteration variable

namespace TelreRex.Exporter
{
    using TelreRex.Exporter.Api.Responses;
    using System;
    using System.Reflection;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Metadata;

    internal partial class AppJsonSerializerContext : JsonSerializerContext
    {
        #region Property metadata initializers

        /// <summary>
        /// Builds metadata for the two WatermarkConfig members, Text then Opacity, each with a
        /// fixed JSON name, so the options' naming policy does not rename them.
        /// </summary>
        private static JsonPropertyInfo[] WatermarkConfigPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[2];
            // The setter passes the read value through, so a JSON null for "text" is stored as
            // null in Text.
            var info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TelreRex.Exporter.Api.Requests.WatermarkConfig),
                Converter = null,
                Getter = static obj => ((TelreRex.Exporter.Api.Requests.WatermarkConfig)obj).Text,
                Setter = static (obj, value) => ((TelreRex.Exporter.Api.Requests.WatermarkConfig)obj).Text = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Text",
                JsonPropertyName = "text",
                AttributeProviderFactory = static () => typeof(TelreRex.Exporter.Api.Requests.WatermarkConfig).GetProperty("Text", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, typeof(string), Type.EmptyTypes, null),
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
            // NumberHandling is null, so the options' number handling governs Opacity; if the
            // options allow reading numbers from strings, "0.5" is accepted as 0.5f.
            var info1 = new JsonPropertyInfoValues<float>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TelreRex.Exporter.Api.Requests.WatermarkConfig),
                Converter = null,
                Getter = static obj => ((TelreRex.Exporter.Api.Requests.WatermarkConfig)obj).Opacity,
                Setter = static (obj, value) => ((TelreRex.Exporter.Api.Requests.WatermarkConfig)obj).Opacity = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Opacity",
                JsonPropertyName = "opacity",
                AttributeProviderFactory = static () => typeof(TelreRex.Exporter.Api.Requests.WatermarkConfig).GetProperty("Opacity", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, typeof(float), Type.EmptyTypes, null),
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
            return properties;
        }

        #endregion

        #region Serialize methods

        /// <summary>
        /// Fast path for WatermarkConfig: a null instance becomes the JSON literal null, otherwise
        /// a two-member object is written.
        /// </summary>
        private void WatermarkConfigSerializeHandler(Utf8JsonWriter writer, TelreRex.Exporter.Api.Requests.WatermarkConfig? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            // Members are written in a fixed order with precomputed names, e.g. Text "Draft" and
            // Opacity 0.5 give {"text":"Draft","opacity":0.5}.
            writer.WriteStartObject();
            writer.WriteString(PropName_text, value.Text);
            writer.WriteNumber(PropName_opacity, value.Opacity);
            writer.WriteEndObject();
        }

        #endregion

        /// <summary>
        /// Builds JobError metadata from its parameterless constructor, the four-property
        /// initializer and the fast-path handler.
        /// </summary>
        private JsonTypeInfo<JobError> Create_JobError(JsonSerializerOptions options)
        {
            // If the options hold a converter for JobError, that converter's type info is returned
            // and none of the metadata below is built.
            if (!TryGetTypeInfoForRuntimeCustomConverter<TelreRex.Exporter.Api.Responses.JobError>(options, out JsonTypeInfo<JobError> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<TelreRex.Exporter.Api.Responses.JobError>
                {
                    ObjectCreator = static () => new TelreRex.Exporter.Api.Responses.JobError(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = (JsonSerializerContext _) => TelreRex.Exporter.AppJsonSerializerContext.JobErrorPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(TelreRex.Exporter.Api.Responses.JobError).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, types: Type.EmptyTypes, modifiers: null),
                    SerializeHandler = JobErrorSerializeHandler
                };

                // Leaving NumberHandling null defers to whatever the options specify.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            // Marks this context as the resolver that produced the info, which is done for both
            // the built and the converter-backed result.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        #region Property metadata initializers

        /// <summary>
        /// Describes Block, Code, Message and Root. Because JsonPropertyName is null for each,
        /// their JSON names come from the options' naming policy, or the C# name when there is
        /// none.
        /// </summary>
        private static JsonPropertyInfo[] JobErrorPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[4];
            var info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TelreRex.Exporter.Api.Responses.JobError),
                Converter = null,
                Getter = static obj => ((TelreRex.Exporter.Api.Responses.JobError)obj).Block!,
                Setter = static (obj, value) => ((TelreRex.Exporter.Api.Responses.JobError)obj).Block = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Block",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TelreRex.Exporter.Api.Responses.JobError).GetProperty("Block", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, typeof(string), Type.EmptyTypes, null),
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
            // Declaring Block non-nullable for get and set means options that respect nullable
            // annotations reject a null Block both when writing and when reading.
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;
            // Code carries no converter of its own, so its enum type info, the one built in
            // Create_JobErrorCode, decides its JSON form.
            var info1 = new JsonPropertyInfoValues<TelreRex.Exporter.Api.Responses.JobErrorCode>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TelreRex.Exporter.Api.Responses.JobError),
                Converter = null,
                Getter = static obj => ((TelreRex.Exporter.Api.Responses.JobError)obj).Code,
                Setter = static (obj, value) => ((TelreRex.Exporter.Api.Responses.JobError)obj).Code = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Code",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TelreRex.Exporter.Api.Responses.JobError).GetProperty("Code", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, typeof(TelreRex.Exporter.Api.Responses.JobErrorCode), Type.EmptyTypes, null),
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
            var info2 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TelreRex.Exporter.Api.Responses.JobError),
                Converter = null,
                Getter = static obj => ((TelreRex.Exporter.Api.Responses.JobError)obj).Message!,
                Setter = static (obj, value) => ((TelreRex.Exporter.Api.Responses.JobError)obj).Message = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Message",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TelreRex.Exporter.Api.Responses.JobError).GetProperty("Message", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, typeof(string), Type.EmptyTypes, null),
            };
            // Message gets the same non-nullable treatment as Block.
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;
            // Root is a plain bool with no special handling, so it defaults to false when absent
            // from the input.
            var info3 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TelreRex.Exporter.Api.Responses.JobError),
                Converter = null,
                Getter = static obj => ((TelreRex.Exporter.Api.Responses.JobError)obj).Root,
                Setter = static (obj, value) => ((TelreRex.Exporter.Api.Responses.JobError)obj).Root = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Root",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TelreRex.Exporter.Api.Responses.JobError).GetProperty("Root", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, typeof(bool), Type.EmptyTypes, null),
            };
            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);
            return properties;
        }

        #endregion

        #region Serialize methods

        /// <summary>
        /// Fast path for JobError: null becomes JSON null, otherwise Block, Code, Message and Root
        /// are written in that order.
        /// </summary>
        private void JobErrorSerializeHandler(Utf8JsonWriter writer, TelreRex.Exporter.Api.Responses.JobError? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteString(PropName_Block, value.Block);
            // Only the property name is written directly; the enum value is delegated to the
            // JobErrorCode type info so the configured enum converter produces it.
            writer.WritePropertyName(PropName_Code);
            JsonSerializer.Serialize(writer, value.Code, JobErrorCode);
            writer.WriteString(PropName_Message, value.Message);
            writer.WriteBoolean(PropName_Root, value.Root);
            writer.WriteEndObject();
        }

        #endregion

        /// <summary>
        /// Resolves JobErrorCode metadata through Options once and caches it in _JobErrorCode;
        /// later reads reuse the cached instance.
        /// </summary>
        public JsonTypeInfo<JobErrorCode> JobErrorCode => _JobErrorCode ??= (JsonTypeInfo<JobErrorCode>)Options.GetTypeInfo(typeof(JobErrorCode));
        /// <summary>
        /// JobErrorCode is an enum, so it gets value metadata wrapping the enum converter from
        /// JsonMetadataServices rather than object metadata.
        /// </summary>
        private JsonTypeInfo<JobErrorCode> Create_JobErrorCode(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<TelreRex.Exporter.Api.Responses.JobErrorCode>(options, out JsonTypeInfo<JobErrorCode> jsonTypeInfo))
            {
                // The enum converter is obtained against these options, so enum-related option
                // settings apply to it.
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<TelreRex.Exporter.Api.Responses.JobErrorCode>(options, JsonMetadataServices.GetEnumConverter<TelreRex.Exporter.Api.Responses.JobErrorCode>(options));
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// JobResponseV1 has no ObjectCreator, so deserialization always goes through the
        /// argument-array creator below.
        /// </summary>
        private JsonTypeInfo<JobResponseV1> Create_JobResponseV1(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<JobResponseV1>(options, out JsonTypeInfo<JobResponseV1> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<JobResponseV1>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new JobResponseV1() { OutputFile = (string)args[0], Id = (Guid)args[1], Status = (TelreRex.Exporter.Models.JobStatus)args[2], CreatedAt = (DateTime)args[3], Progress = (double)args[4] },
                    PropertyMetadataInitializer = (JsonSerializerContext _) => TelreRex.Exporter.AppJsonSerializerContext.JobResponseV1PropInit(options),
                    ConstructorParameterMetadataInitializer = JobResponseV1CtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(JobResponseV1).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, types: Type.EmptyTypes, modifiers: null),
                    SerializeHandler = JobResponseV1SerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            // As with the other types, the context is recorded as originating resolver whether the
            // metadata was built here or supplied by a runtime converter.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
