/*
 * Write side of error gathering: accepts one ErrorDescription at a time.
 */
using TelreRex.Integrations.PercoWeb.Reporters;

namespace TelreRex.Integrations.PercoWeb.Interfaces;

public interface IErrorsCollector
{
    void Add(ErrorDescription errorDescription);
}
