// Stands in for Catel's Catel.IO.Path.
namespace Catel.IO;

public static class Path
{
    public static string GetDirectoryName(string path) => System.IO.Path.GetDirectoryName(path);
}
