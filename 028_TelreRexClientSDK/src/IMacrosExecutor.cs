/*
 * Runs a macro request on a server, or activates a single channel by its id; both calls are async.
 */
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK.Reports;

namespace TelreRex.Client.SDK;

public interface IMacrosExecutor
{
    Task ExecuteAsync(MacrosRequest request, CancellationToken cancellationToken);
    Task ActivateOneChannelAsync(int channelID, CancellationToken cancellationToken);
}
