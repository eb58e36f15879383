/*
 * Fetches camera snapshots as bytes, after InitializeConnection supplies the HttpClient to use.
 */
namespace TelreRex.Analytics.Core;

public interface ICameraImageProvider : IDisposable
{
    void InitializeConnection(HttpClient client);
    Task<byte[]> GetImageAsync(string snapshotPath, CancellationToken cancellationToken);
}
