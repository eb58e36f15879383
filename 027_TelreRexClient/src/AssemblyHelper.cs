using Microsoft.Extensions.Logging;

using TelreRex.Logging;

using System.Reflection;
using System.Runtime.Loader;

namespace TelreRex.Client;

static class AssemblyHelper
{
    public static IEnumerable<Type> GetAllImplementingInterface<T>()
    {
        return GetAllImplementingInterface(typeof(T));
    }

    /// <summary>
    /// Lazy query over the assemblies loaded when it is enumerated; it returns concrete classes
    /// only.
    /// </summary>
    public static IEnumerable<Type> GetAllImplementingInterface(Type interfaceType)
    {
        var query = AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(GetAssemblyTypes)
            .Where(t => !t.IsInterface)
            .Where(t => !t.IsAbstract)
            .Where(interfaceType.IsAssignableFrom);

        return query;
    }

    /// <summary>
    /// Loads every assembly of the folder, so that the scans over the loaded assemblies see them.
    /// </summary>
    public static void PreloadAssemblies(this AppDomain appDomain, string folderPath) => LoadAllAssembliesInFolder(folderPath);

    public static void LoadAllAssembliesInFolder(string folderPath, string searchPattern = "*.dll", ILogger? logger = null)
    {
        if (string.IsNullOrWhiteSpace(folderPath))
        {
            throw new ArgumentException($"{nameof(folderPath)}");
        }

        // Only the top folder is searched; subfolders are skipped.
        var fileNames = Directory.GetFiles(folderPath, searchPattern, SearchOption.TopDirectoryOnly);

        foreach (var fileName in fileNames)
        {
            try
            {
                // Files that are not .NET assemblies, or cannot be loaded, are skipped quietly;
                // other failures are logged when a logger is given. Into the default context, once:
                // an assembly already loaded (the program and what it references) is not loaded again.
                var name = AssemblyName.GetAssemblyName(fileName).Name;
                if (!AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == name))
                    AssemblyLoadContext.Default.LoadFromAssemblyPath(fileName);
            }
            catch (FileLoadException)
            {
            }
            catch (BadImageFormatException)
            {
            }
            catch (Exception ex)
            {
                logger?.Error(ex, "Error while load assembly " + fileName);
            }
        }
    }

    /// <summary>
    /// Assemblies whose types cannot be loaded add nothing to the results instead of stopping the
    /// whole scan.
    /// </summary>
    private static IReadOnlyList<Type> GetAssemblyTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (Exception)
        {
            return [];
        }
    }
}
