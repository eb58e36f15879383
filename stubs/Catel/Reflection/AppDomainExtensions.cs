// Stands in for Catel's Catel.Reflection.AppDomainExtensions.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Catel.Reflection;

public static class AppDomainExtensions
{
    /// <summary>
    /// Loads every assembly of the directory that is not loaded yet; files that are no .NET
    /// assembly are passed over.
    /// </summary>
    public static void PreloadAssemblies(this AppDomain appDomain, string directory)
    {
        var loaded = appDomain.GetAssemblies().Where(a => !a.IsDynamic).Select(a => a.GetName().Name).ToHashSet(StringComparer.OrdinalIgnoreCase);
        foreach (var file in Directory.EnumerateFiles(directory, "*.dll"))
        {
            if (loaded.Contains(System.IO.Path.GetFileNameWithoutExtension(file)))
            {
                continue;
            }

            try
            {
                Assembly.LoadFrom(file);
            }
            catch (BadImageFormatException)
            {
            }
        }
    }
}
