/*
 * Writes a configuration object back into the JSON file behind one of the configuration root's
 * JSON providers. It finds the provider whose source path equals the given file name and resolves
 * that file's physical path. It then loads the existing JSON with comments skipped, or starts from
 * an empty object if the file is absent. Each top-level property of the serialized configuration
 * is replaced or added before the file is rewritten. The method returns false when there is no
 * matching provider, no physical path or no JSON object, and true after writing.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Json;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace TelreRex.Integrations.PercoWeb.Extensions;

public static class ConfigurationRootEx
{
    public static async Task<bool> SaveConfigurationAsync<TConfiguration>(this IConfigurationRoot configurationRoot, TConfiguration configuration, string configurationFileName, JsonSerializerOptions jsonSerializerOptions, CancellationToken cancellationToken)
        where TConfiguration : Interfaces.IConfigurationRoot
    {
        // Matches Source.Path exactly as it was registered, for example "appsettings.json", not
        // the full physical path.
        if (configurationRoot.Providers.FirstOrDefault(p => p is JsonConfigurationProvider provider &&
                                                            provider.Source?.Path == configurationFileName) is not JsonConfigurationProvider configurationProvider)
        {
            return false;
        }

        var filepath = configurationProvider.Source.FileProvider?.GetFileInfo(configurationProvider.Source.Path ?? string.Empty).PhysicalPath;
        if (filepath == null)
        {
            return false;
        }

        string? configurationString = File.Exists(filepath)
            ? await File.ReadAllTextAsync(filepath, cancellationToken)
            : null;

        // A file holding the literal null parses to null and yields false. AsObject throws when
        // the root is an array or a scalar.
        var configurationJson = (configurationString != null
                ? JsonNode.Parse(configurationString, new JsonNodeOptions(), new JsonDocumentOptions
                {
                    CommentHandling = JsonCommentHandling.Skip
                })
                : new JsonObject())
            ?.AsObject();

        if (configurationJson == null)
        {
            return false;
        }

        // Serialized with default options, so jsonSerializerOptions affects only the text written
        // to the file.
        var configurationSectionValues = JsonSerializer.SerializeToNode(configuration)?.AsObject();
        if (configurationSectionValues == null)
        {
            return false;
        }

        foreach (var keyValue in configurationSectionValues)
        {
            // Null-valued properties are skipped, so the file keeps its existing value for them.
            if (keyValue.Value == null)
            {
                continue;
            }

            // Round-tripping through a string gives a fresh node with no parent, because a node
            // still attached to configurationSectionValues cannot be added to another object.
            var subJsonString = keyValue.Value.ToJsonString();
            var subJson = JsonNode.Parse(subJsonString);
            // Replacement is per top-level key: a nested object overwrites the file's nested
            // object entirely. Top-level keys that are absent from the configuration stay in the
            // file.
            if (configurationJson.TryGetPropertyValue(propertyName: keyValue.Key, out _))
            {
                configurationJson[keyValue.Key] = subJson;
            }
            else
            {
                configurationJson.Add(propertyName: keyValue.Key, subJson);
            }
        }

        // Comments from the original file are lost here, because parsing skipped them.
        await File.WriteAllTextAsync(filepath, configurationJson.ToJsonString(jsonSerializerOptions), cancellationToken);
        return true;
    }
}
