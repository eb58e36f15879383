/*
 * Receives a start request made while synchronization is already running.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface IStartSynchronizationReporter
{
    void SynchronizationAlreadyStarted();
}
