/*
 * Reports the entry assembly's name and version, plus a build time taken from the file system;
 * each property is computed again on every read.
 */
using System.Diagnostics;
using System.Reflection;

namespace TelreRex.Exporter;

internal class ProgramInfo
{
    /// <summary>
    /// This throws when the runtime reports no entry assembly.
    /// </summary>
    public static string Name =>
        (Assembly.GetEntryAssembly() ?? throw new InvalidOperationException("Невозможно получить сборку приложения."))
            .GetName()?.Name ?? string.Empty;

    public static string Version
    {
        get
        {
            var assembly = Assembly.GetEntryAssembly()
                ?? throw new InvalidOperationException("Невозможно получить сборку приложения.");

            // The file version attribute is preferred, and the product version from the file's
            // version resource is the fallback.
            var versionAttribute = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>();
            if (versionAttribute is not null)
            {
                return versionAttribute.Version;
            }

            return FileVersionInfo.GetVersionInfo(assembly.Location).ProductVersion;
        }
    }

    public static DateTime BuildTimestamp
    {
        get
        {
            try
            {
                string? location = Assembly.GetEntryAssembly()!.Location;
                var fileInfo = new FileInfo(location);

                // The file's creation time on disk is returned in local time. Any failure, such as
                // an empty Location, falls back to the current local time.
                return fileInfo.CreationTime;
            }
            catch (Exception)
            {
                return DateTime.Now;
            }
        }
    }
}
