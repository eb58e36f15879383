/*
 * Controls one database synchronization run: reading its state, starting it and cancelling it.
 */
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using TelreRex.Integrations.PercoWeb.Models;

namespace TelreRex.Integrations.PercoWeb.Interfaces;

public interface ISynchronizeDatabaseService
{
    SynchronizationState GetState();

    /// <summary>
    /// Returns false when a run cannot start. The reporter can signal
    /// SynchronizationAlreadyStarted.
    /// </summary>
    bool Start(IStartSynchronizationReporter startSynchronizationReporter);

    /// <summary>
    /// Returns false when there is nothing to cancel. The reporter can signal
    /// SynchronizationNotYetStarted.
    /// </summary>
    bool Cancel(ICancelSynchronizationReporter cancelSynchronizationReporter);
}
