using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.EntityCatalog.SDK;

/// <summary>
/// JSON serialization settings consumers can align with this service's wire format when
/// handling payloads outside the standard SDK call flow (e.g. deserializing error bodies we
/// don't model, or round-tripping captures through file I/O).
///
/// Options are applied via <see cref="Configure"/>.
/// </summary>
public static class EntityCatalogJson
{
    /// <summary>
    /// Shared, read-only instance with the recommended settings applied. Do not mutate;
    /// use <see cref="Configure"/> on a new <see cref="JsonSerializerOptions"/> instead.
    /// </summary>
    public static JsonSerializerOptions Options { get; } = CreateOptions();

    /// <summary>
    /// Applies the recommended settings to <paramref name="options"/>:
    /// omit null properties, case-insensitive reads, snake_case-lower property
    /// naming, and enums serialized as their string names (default case).
    /// </summary>
    public static void Configure(JsonSerializerOptions options)
    {
        // This mutates the caller's instance. Options cannot be changed after their first use in
        // serialization, so call this before any serialize or deserialize.
        ArgumentNullException.ThrowIfNull(options);

        options.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
        options.PropertyNameCaseInsensitive = true;
        // Snake_case-lower names a property such as UserFriendlyMessage as user_friendly_message.
        // Case-insensitive reads then accept any casing of that name.
        options.PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower;

        // This guard keeps repeated calls on the same options from stacking duplicate enum
        // converters. It only checks for the exact JsonStringEnumConverter type.
        if (!options.Converters.OfType<JsonStringEnumConverter>().Any())
        {
            options.Converters.Add(new JsonStringEnumConverter());
        }
    }

    private static JsonSerializerOptions CreateOptions()
    {
        // Starts from the Web defaults, which are camelCase names and case-insensitive reads.
        // Configure then overrides the naming with snake_case.
        var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
        Configure(options);
        return options;
    }
}
