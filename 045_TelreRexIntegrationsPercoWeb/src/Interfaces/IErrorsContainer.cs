/*
 * Read side of error gathering: returns the gathered ErrorDescription items as a read-only list.
 */
using TelreRex.Integrations.PercoWeb.Reporters;

namespace TelreRex.Integrations.PercoWeb.Interfaces;

public interface IErrorsContainer
{
    IReadOnlyList<ErrorDescription> GetErrors();
}
