using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared.Analytics;

namespace TelreRex.Client.SDK;

/// <summary>
/// Recording statistics; UpdateRecordStatistics refreshes RecordStatistics.
/// </summary>
public interface IRecorder
{
    ServerRecordStatistics RecordStatistics { get; }
    void UpdateRecordStatistics();

    Task<IReadOnlyList<string>> GetDisksModelsNamesAsync(CancellationToken cancellationToken);
}
