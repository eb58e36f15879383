/*
 * Separate contract exposing one parameterless, void app-restart operation.
 */
namespace TelreRex.Analytics.Core;

public interface IRestartedApp
{
    void RestartApp();
}
