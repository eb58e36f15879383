namespace TelreRex.Exporter.Core;

/// <summary>
/// What a completed upload session reports: a file path, an object store's answer or an S3 ETag.
/// </summary>
public interface IUploadSessionResult;
