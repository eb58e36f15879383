namespace TelreRex.Exporter.Core;

/// <summary>
/// Where the caller asked the result to go (may be empty), the name to use otherwise, and the export
/// parameters that travel with the upload.
/// </summary>
public sealed record UploadRequest(string? RequestedPath, string FallbackFileName, UploadSessionParameters sessionParameters);
