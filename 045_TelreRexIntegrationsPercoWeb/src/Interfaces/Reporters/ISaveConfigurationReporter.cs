/*
 * Base for saving configuration: receives validation errors and unauthorized access.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface ISaveConfigurationReporter : IUnknowExceptionReporter
{
    void ValidationError(string error);

    void UnauthorizedAccess();
}
