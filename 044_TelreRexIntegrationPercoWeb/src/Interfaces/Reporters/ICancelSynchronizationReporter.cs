/*
 * Receives the refusal given when cancellation is asked before any synchronization has started.
 */
namespace TelreRex.Integration.PercoWeb.Interfaces.Reporters;

public interface ICancelSynchronizationReporter
{
    void SynchronizationNotYetStarted();
}
