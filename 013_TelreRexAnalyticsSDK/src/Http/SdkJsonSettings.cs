/*
 * Builds the Newtonsoft.Json settings for the SDK's HTTP clients. Output is compact, null
 * properties are left out when writing, and custom converters handle detector types, automation
 * triggers and actions, drawing types and read-side compatibility. Each call returns a new
 * settings object with new converter instances, so a caller can change it without affecting
 * others.
 */
using TelreRex.Analytics.SDK.JsonConverters;

namespace TelreRex.Analytics.SDK.Http;

using System.Collections.Generic;
using Newtonsoft.Json;

public static class SdkJsonSettings
{
    public static JsonSerializerSettings Create()
    {
        return new JsonSerializerSettings
        {
            Formatting = Formatting.None,
            NullValueHandling = NullValueHandling.Ignore,
            Converters = new List<JsonConverter>
            {
                new SdkDetectorTypeDictionaryConverter(),
                new SdkDetectorTypeWithDescriptionDictionaryConverter(),
                new SdkDetectorTypesReadConverter(),
                new SdkDetectorTypesWriteConverter(),
                
                // Тригеры и действия в зависимости от типов датчиков
                
                new SdkAutomationTriggerReadConverter(),
                new SdkAutomationTriggerWriteConverter(),
                new SdkAutomationActionReadConverter(),
                new SdkAutomationActionWriteConverter(),
                
                // Кастомные графические типы
                
                new SizeFConverter(),
                new PointFConverter(),
                new RectangleFConverter(),
                new ColorConverter(),
                
                // Конвертеры только для чтения с обратной совместимостью
                
                new SdkEventTypesConverter(),
                new SdkServiceEventTypesConverter(),
                new SdkObjectTypesConverter(),
                new SdkSettingsTypesConverter(),
                new SdkMigrationFailedObjectReadConverter()
            }
        };
    }
}
