using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace TelreRex.Analytics.SDK.JsonConverters;

internal static class JsonSerializerExtension
{
    /// <summary>
    /// Trying to get naming strategy for current JSON object.
    /// </summary>
    /// <returns>Formatted property as the naming strategy is specified</returns>
    public static string GetPropertyNameViaNamingStrategy(this JsonSerializer serializer, string propertyName)
    {
        // Only DefaultContractResolver exposes a NamingStrategy. With any other resolver, the name
        // is returned unchanged.
        var resolver = serializer.ContractResolver as DefaultContractResolver;

        if (resolver == null)
            return propertyName;
        
        // The false argument means explicitly specified names are not treated as overridden, so
        // the strategy always transforms the name.
        return resolver.NamingStrategy?.GetPropertyName(propertyName, false) ?? propertyName;
    }

    /// <summary>
    /// Trying to get naming strategy for current JSON object.
    /// </summary>
    /// <returns>Formatted property as the naming strategy is specified</returns>
    public static string GetDictionaryKeyViaNamingStrategy(this JsonSerializer serializer, string propertyName)
    {
        var resolver = serializer.ContractResolver as DefaultContractResolver;

        if (resolver == null)
            return propertyName;

        // Returns the key unchanged when no naming strategy is configured.
        return resolver.NamingStrategy?.GetDictionaryKey(propertyName) ?? propertyName;
    }
}
