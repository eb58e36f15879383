// Stands in for Catel's Catel.Reflection.AssemblyExtensions.
using System.Reflection;

namespace Catel.Reflection;

public static class AssemblyExtensions
{
    public static string GetDirectory(this Assembly assembly) => System.IO.Path.GetDirectoryName(assembly.Location);
}
