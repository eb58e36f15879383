// Stands in for Catel's Catel.Reflection.AssemblyExtensions.
using System.Reflection;

namespace Catel.Reflection;

public static class AssemblyExtensions
{
    public static string GetDirectory(this Assembly assembly) => System.IO.Path.GetDirectoryName(assembly.Location);

    /// <summary>
    /// The assembly's version with this many parts, e.g. 3 gives "2.1.3".
    /// </summary>
    public static string Version(this Assembly assembly, int parts) => (assembly.GetName().Version ?? new System.Version(0, 0)).ToString(parts);
}
