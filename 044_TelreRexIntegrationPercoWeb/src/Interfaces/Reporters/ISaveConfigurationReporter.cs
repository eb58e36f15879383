/*
 * Base reporter for saving configuration: validation messages, denied access and unexpected
 * exceptions.
 */
namespace TelreRex.Integration.PercoWeb.Interfaces.Reporters;

public interface ISaveConfigurationReporter : IUnknowExceptionReporter
{
    void ValidationError(string error);

    void UnauthorizedAccess();
}
