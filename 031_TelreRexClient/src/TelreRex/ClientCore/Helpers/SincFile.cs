using System.IO;

namespace TelreRex.ClientCore.Helpers;

/// <summary>
/// Для тех файлов у которых расширение: sinc,
/// нужно поставить блокировку.
/// Когда файл заблокирован вы можете выполнить загрузку, но не можете редактировать.
/// </summary>
/// <remarks>
/// См. комментарии "private void WatcherChanged(FileSystemEventArgs e)" и "LongTaskBegin(VideoExportTaskViewModel video)" в классе VideoArchiveTasksCollection
/// </remarks>
public static class SincFile
{
    private const string LockFileExtension = ".lock";

    /// <summary>
    /// The lock is a separate empty "&lt;path&gt;.lock" file next to the target. Creating it again
    /// truncates the existing marker. An empty path does nothing.
    /// </summary>
    public static void LockFile(string filePath)
    {
        if (string.IsNullOrEmpty(filePath))
        {
            return;
        }
        using(File.Create(filePath + LockFileExtension))
        {
            
        }
    }

    /// <summary>
    /// Missing marker files are ignored, so unlocking twice is harmless.
    /// </summary>
    public static void UnlockFile(string filePath)
    {
        if (string.IsNullOrEmpty(filePath))
        {
            return;
        }
        var fullFileName = filePath + LockFileExtension;

        if (File.Exists(fullFileName))
        {
            File.Delete(fullFileName);
        }
    }

    /// <summary>
    /// Unlike lock and unlock, a null path is not guarded here.
    /// </summary>
    public static bool CheckFileLock(string filePath)
    {
        return File.Exists(filePath + LockFileExtension);
    }
}
