namespace TelreRex.Exporter.Core;

/// <summary>
/// Hands the pipeline the upload session it writes to, and keeps the locations of the sessions opened.
/// </summary>
public interface IUploadSessionProvider
{
    IUploadSession Current { get; }
    IReadOnlyList<string> Locations { get; }
    Task<IUploadSession> OpenNextAsync(CancellationToken ct = default);
    Task AbortCurrentAsync();
}
