namespace TelreRex.Client.Models;

/// <summary>
/// Something whose release takes work to finish (stopping pipelines, closing connections).
/// </summary>
public interface IDisposableAsync
{
    Task DisposeAsync();
}
