using System.IO;

namespace TelreRex.UICommon.Helpers;

public static class FileHelper
{
    /// <summary>
    /// True when the file can be written: it does not exist yet, or no one else holds it open.
    /// </summary>
    public static bool IsFileUnLocked(FileInfo file)
    {
        if (!file.Exists)
            return true;

        try
        {
            using var stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            return true;
        }
        catch (IOException)
        {
            return false;
        }
    }
}
