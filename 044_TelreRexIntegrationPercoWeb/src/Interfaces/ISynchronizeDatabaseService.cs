/*
 * Controls a database synchronization run: read its state, start it or cancel it. The bool results
 * pair with reporters that receive the already-started and not-yet-started refusals.
 */
using TelreRex.Integration.PercoWeb.Interfaces.Reporters;
using TelreRex.Integration.PercoWeb.Models;

namespace TelreRex.Integration.PercoWeb.Interfaces;

public interface ISynchronizeDatabaseService
{
    SynchronizationState GetState();

    bool Start(IStartSynchronizationReporter startSynchronizationReporter);

    bool Cancel(ICancelSynchronizationReporter cancelSynchronizationReporter);
}
