/*
 * Builds a version record from the entry assembly's metadata attributes, which are read once per
 * process and shared by every instance.
 */
using TelreRex.Integrations.PercoWeb.Interfaces;
using TelreRex.Integrations.PercoWeb.Models;
using System.Reflection;

namespace TelreRex.Integrations.PercoWeb.Services;

public class AppInformationService : IAppInformationService
{
    /// <summary>
    /// Lazy runs the reflection on the first Get call and reuses the result afterwards; duplicate
    /// metadata keys make ToDictionary throw there.
    /// </summary>
    private static readonly Lazy<Dictionary<string, string>> Metadata = new(() =>
    {
        var assembly = Assembly.GetEntryAssembly();
        var metadata = assembly?
            .GetCustomAttributes<AssemblyMetadataAttribute>()
            .ToDictionary(x => x.Key, x => x.Value!)
            ?? new Dictionary<string, string>();
        // Add throws if a metadata attribute already uses this key.
        metadata.Add("AssemblyFileVersion", assembly?
            .GetCustomAttributes<AssemblyFileVersionAttribute>()
            .FirstOrDefault()?.Version ?? "0.0.0.0");
        return metadata;
    });

    /// <summary>
    /// Missing keys and empty values both become "unknown".
    /// </summary>
    private static string Get(string key) => Metadata.Value.GetValueOrDefault(key) is { Length: > 0 } v ? v : "unknown";
    public VersionInfo VersionInfo { get; }

    public AppInformationService()
    {
        VersionInfo = new VersionInfo
        (
            Get("AssemblyFileVersion"),
            Get("BuildTimestamp"),
            Get("CommitBranch"),
            Get("CommitHash")
        );
    }
}
