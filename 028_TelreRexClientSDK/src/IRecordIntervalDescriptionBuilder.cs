/*
 * Builds a text description of a record interval; cancellation is optional.
 */
using System.Threading;

namespace TelreRex.Client.SDK;

public interface IRecordIntervalDescriptionBuilder
{
    string Build(RecordInterval interval, CancellationToken cancellationToken = default);
}
