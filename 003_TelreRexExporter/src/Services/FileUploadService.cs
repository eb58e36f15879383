/*
 * Turns an upload request into a local .mp4 path that is not yet taken and opens a
 * FileUploadSession on it, which creates the file. A requested path is kept as given when its
 * directory exists. Otherwise only its bare name goes into the download folder, with spaces
 * replaced by underscores. With no requested path, the fallback name is placed there instead.
 */
using TelreRex.Exporter.Utils;
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Services;

public sealed class FileUploadService : IUploadService
{
    /// <inheritdoc />
    public Task<IUploadSession> OpenUploadAsync(UploadRequest request, string contentType = "application/octet-stream",
        CancellationToken ct = default)
    {
        var path = ResolvePath(request);
        return Task.FromResult<IUploadSession>(new FileUploadSession(path));
    }

    private static string ResolvePath(UploadRequest request)
    {
        string finalPath;
        if (string.IsNullOrEmpty(request.RequestedPath))
        {
            finalPath = Path.Combine(FolderHelper.GetDownloadFolder(), request.FallbackFileName);
        }
        else if (Directory.Exists(Path.GetDirectoryName(request.RequestedPath)))
        {
            finalPath = request.RequestedPath;
        }
        else
        {
            var fileName = Path.GetFileNameWithoutExtension(request.RequestedPath);
            if (string.IsNullOrEmpty(fileName))
                fileName = Path.GetFileNameWithoutExtension(request.FallbackFileName)!;

            finalPath = Path.Combine(FolderHelper.GetDownloadFolder(), fileName.Replace(' ', '_'));
        }

        var copyNumber = 0;
        // Any extension is forced to .mp4. On a clash a counter goes before the extension and is
        // always built from finalPath, so the sequence is clip.mp4, clip(1).mp4, clip(2).mp4 and
        // not clip(1)(1).mp4.
        finalPath = Path.ChangeExtension(finalPath, "mp4");
        var temporaryPath = finalPath;
        while (File.Exists(temporaryPath))
        {
            var fileInfo = new FileInfo(finalPath);
            var directory = fileInfo.DirectoryName ?? string.Empty;
            var fileName = Path.GetFileNameWithoutExtension(fileInfo.Name);
            temporaryPath = Path.Combine(directory, $"{fileName}({++copyNumber}){fileInfo.Extension}");
        }

        return temporaryPath;
    }
}
