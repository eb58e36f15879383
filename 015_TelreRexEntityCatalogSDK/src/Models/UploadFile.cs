namespace TelreRex.EntityCatalog.SDK.Models;

/// <summary>
/// File uploaded with multipart/form-data.
/// </summary>
/// <param name="Content">
/// File contents.
/// </param>
/// <param name="FileName">
/// Name of the file.
/// </param>
/// <param name="ContentType">
/// Content type of the file.
/// </param>
public sealed record UploadFile(
  Stream Content,
  string FileName,
  string? ContentType );
