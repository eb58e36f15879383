/*
 * Write side of error collection; it accepts one error description at a time.
 */
using TelreRex.Integration.PercoWeb.Reporters;

namespace TelreRex.Integration.PercoWeb.Interfaces;

public interface IErrorsCollector
{
    void Add(ErrorDescription errorDescription);
}
