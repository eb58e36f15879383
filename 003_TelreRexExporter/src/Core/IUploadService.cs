namespace TelreRex.Exporter.Core;

/// <summary>
/// A place that export results are written to: local files, an HTTP object store or S3.
/// </summary>
public interface IUploadService
{
    Task<IUploadSession> OpenUploadAsync(UploadRequest request, string contentType = "application/octet-stream",
        CancellationToken ct = default);
}
