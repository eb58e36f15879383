/*
 * Ends the app: Shutdown returns a bool, while Crash returns nothing.
 */
namespace TelreRex.Configurator.SDK.Services;

public interface IAppTerminator
{
    bool Shutdown(AppExitCode appExitCode);
    void Crash(AppExitCode appExitCode);
}
