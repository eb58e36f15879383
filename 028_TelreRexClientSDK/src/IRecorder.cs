/*
 * Recording statistics for a server, a call to refresh them, and an async list of disk model
 * names.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;

namespace TelreRex.Client.SDK;

public interface IRecorder
{
    ServerRecordStatistics RecordStatistics { get; }
    void UpdateRecordStatistics();

    Task<IReadOnlyList<string>> GetDisksModelsNamesAsync(CancellationToken cancellationToken);
}
