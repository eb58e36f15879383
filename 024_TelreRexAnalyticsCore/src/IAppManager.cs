/*
 * Contract for a component that restarts the running application.
 */
namespace TelreRex.Analytics.Core;

public interface IAppManager
{
    void RestartApp();
}
