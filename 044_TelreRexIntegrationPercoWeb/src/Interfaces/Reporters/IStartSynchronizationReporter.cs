/*
 * Receives the refusal given when a synchronization start is asked while one has already started.
 */
namespace TelreRex.Integration.PercoWeb.Interfaces.Reporters;

public interface IStartSynchronizationReporter
{
    void SynchronizationAlreadyStarted();
}
