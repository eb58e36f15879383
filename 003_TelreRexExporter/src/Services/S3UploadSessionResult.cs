/*
 * Result of a completed S3 upload, holding the object's ETag and location.
 */
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Services;

public record S3UploadSessionResult(string Etag, string Location) : IUploadSessionResult;
