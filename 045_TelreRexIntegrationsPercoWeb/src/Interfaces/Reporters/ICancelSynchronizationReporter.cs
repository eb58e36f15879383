/*
 * Receives a cancel request that came before any synchronization started.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface ICancelSynchronizationReporter
{
    void SynchronizationNotYetStarted();
}
