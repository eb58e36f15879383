/*
 * Finds the user's download folder by first asking the xdg-user-dir tool for DOWNLOAD and
 * accepting its answer only if it names an existing directory. Otherwise it falls back to a folder
 * under the user profile and tries to create that folder.
 */
using System.Diagnostics;

namespace TelreRex.Exporter.Utils;

internal static class FolderHelper
{
    public static string GetDownloadFolder()
    {
        try
        {
            ProcessStartInfo processInfo = new()
            {
                FileName = "xdg-user-dir",
                Arguments = "DOWNLOAD",
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };

            using Process? process = Process.Start(processInfo);
            if (process is not null)
            {
                // Standard output is read to the end before WaitForExit, so a full output buffer
                // cannot block the child process while it waits.
                var folder = process.StandardOutput.ReadToEnd().Trim();
                process.WaitForExit();

                if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                {
                    return folder;
                }
            }
        }
        catch (Exception)
        {
            // ignore
        }

        var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        // For a profile of /home/u, this yields /home/u/Загрузки when that folder exists, and
        // /home/u/Downloads otherwise.
        var downloadPath = Path.Combine(folderPath,
            Directory.Exists(Path.Combine(folderPath, "Загрузки")) ? "Загрузки" : "Downloads");

        if (Directory.Exists(downloadPath))
        {
            return downloadPath;
        }

        try
        {
            _ = Directory.CreateDirectory(downloadPath);
        }
        catch (Exception)
        {
            // ignore
        }

        // The path is returned even if creating the directory failed, so callers may get a folder
        // that does not exist.
        return downloadPath;
    }
}
