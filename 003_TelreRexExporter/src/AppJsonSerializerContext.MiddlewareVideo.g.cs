#nullable disable
namespace TelreRex.Exporter
{
    using global::TelreRex.Exporter.Models.Middleware;
    using global::System;
    using global::System.Buffers;
    using global::System.Collections.Generic;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Linq;
    using global::System.Net.ServerSentEvents;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Metadata;

    internal partial class AppJsonSerializerContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] MiddlewareVideoAuthResponsePropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[9];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.String>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse),
                Converter = null,
                Getter = static obj => ((global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse)obj).Inn,
                Setter = static (obj, value) => ((global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse)obj).Inn = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Inn",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse).GetProperty("Inn", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.String), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Boolean>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse),
                Converter = null,
                Getter = static obj => ((global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse)obj).Read,
                Setter = static (obj, value) => ((global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse)obj).Read = value,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Read",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse).GetProperty("Read", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Boolean), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Boolean>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse),
                Converter = null,
                Getter = static obj => ((global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse)obj).Edit,
                Setter = static (obj, value) => ((global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse)obj).Edit = value,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Edit",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse).GetProperty("Edit", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Boolean), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info2);

            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Boolean>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse),
                Converter = null,
                Getter = static obj => ((global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse)obj).ArchiveRead,
                Setter = static (obj, value) => ((global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse)obj).ArchiveRead = value,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "ArchiveRead",
                JsonPropertyName = "archive_read",
                AttributeProviderFactory = static () => typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse).GetProperty("ArchiveRead", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Boolean), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info3);

            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Boolean>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse),
                Converter = null,
                Getter = static obj => ((global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse)obj).ArchiveControl,
                Setter = static (obj, value) => ((global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse)obj).ArchiveControl = value,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "ArchiveControl",
                JsonPropertyName = "archive_control",
                AttributeProviderFactory = static () => typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse).GetProperty("ArchiveControl", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Boolean), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info4);

            var info5 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Boolean>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse),
                Converter = null,
                Getter = static obj => ((global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse)obj).LogRead,
                Setter = static (obj, value) => ((global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse)obj).LogRead = value,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "LogRead",
                JsonPropertyName = "log_read",
                AttributeProviderFactory = static () => typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse).GetProperty("LogRead", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Boolean), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info5);

            var info6 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Boolean>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse),
                Converter = null,
                Getter = static obj => ((global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse)obj).LogArchiveRead,
                Setter = static (obj, value) => ((global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse)obj).LogArchiveRead = value,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "LogArchiveRead",
                JsonPropertyName = "log_archive_read",
                AttributeProviderFactory = static () => typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse).GetProperty("LogArchiveRead", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Boolean), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[6] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info6);

            var info7 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Boolean>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse),
                Converter = null,
                Getter = static obj => ((global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse)obj).EventsEdit,
                Setter = static (obj, value) => ((global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse)obj).EventsEdit = value,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "EventsEdit",
                JsonPropertyName = "events_edit",
                AttributeProviderFactory = static () => typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse).GetProperty("EventsEdit", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Boolean), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[7] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info7);

            var info8 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoChannel[]>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse),
                Converter = null,
                Getter = static obj => ((global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse)obj).Channels,
                Setter = static (obj, value) => ((global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse)obj).Channels = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Channels",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse).GetProperty("Channels", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoChannel[]), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[8] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info8);
            properties[8].IsGetNullable = false;
            properties[8].IsSetNullable = false;

            return properties;
        }

        private void MiddlewareVideoAuthResponseSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoAuthResponse value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartObject();
            writer.WriteString(PropName_Inn, value.Inn);
            writer.WriteBoolean(PropName_Read, value.Read);
            writer.WriteBoolean(PropName_Edit, value.Edit);
            writer.WriteBoolean(PropName_archive_read, value.ArchiveRead);
            writer.WriteBoolean(PropName_archive_control, value.ArchiveControl);
            writer.WriteBoolean(PropName_log_read, value.LogRead);
            writer.WriteBoolean(PropName_log_archive_read, value.LogArchiveRead);
            writer.WriteBoolean(PropName_events_edit, value.EventsEdit);
            writer.WritePropertyName(PropName_Channels);
            MiddlewareVideoChannelArraySerializeHandler(writer, value.Channels);
            writer.WriteEndObject();
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoChannel> Create_MiddlewareVideoChannel(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoChannel>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoChannel> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoChannel>
                {
                    ObjectCreator = static () => new global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoChannel(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => MiddlewareVideoChannelPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoChannel).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = MiddlewareVideoChannelSerializeHandler
                };
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::TelreRex.Exporter.Models.Middleware.MiddlewareVideoChannel>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
