using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core;

public interface IStorageService
{
    /// <summary>
    /// Takes the connection settings directly, so it can check a configuration before it is
    /// applied.
    /// </summary>
    Task CheckConnectionAsync(Configuration.StorageConnectionConfiguration config, CancellationToken cancellationToken);

    /// <summary>
    /// Removes the records older than the given depth.
    /// </summary>
    Task CollectOutDateRecordsAsync(System.TimeSpan depth, CancellationToken cancellationToken);
}
