/*
 * Holds a downloaded file's raw bytes together with its content type and file name.
 */
namespace TelreRex.EntityCatalog.SDK.Models;

public sealed record DownloadedFile(
    byte[] Content,
    string ContentType,
    string FileName);
