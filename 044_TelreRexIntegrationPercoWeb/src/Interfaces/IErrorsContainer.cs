/*
 * Read side of error collection; it returns the errors gathered so far.
 */
using TelreRex.Integration.PercoWeb.Reporters;

namespace TelreRex.Integration.PercoWeb.Interfaces;

public interface IErrorsContainer
{
    IReadOnlyList<ErrorDescription> GetErrors();
}
