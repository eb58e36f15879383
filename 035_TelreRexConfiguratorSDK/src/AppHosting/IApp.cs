/*
 * Defines an app lifecycle of initialize, run, a vetoable shutdown check, then shutdown.
 */
namespace TelreRex.Configurator.SDK.AppHosting;

public interface IApp
{
    void Initialize();
    void Run();
    /// <summary>
    /// Returns the exit code to use and reports through canShutdown whether shutdown may go ahead.
    /// </summary>
    AppExitCode OnShutdowning(AppExitCode appExitCode, out bool canShutdown);
    void Shutdown(AppExitCode appExitCode);
}
