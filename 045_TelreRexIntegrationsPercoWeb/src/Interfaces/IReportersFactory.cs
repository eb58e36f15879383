/*
 * Builds a ReporterContext for a reporter type, parameterised by a context type. TReporter must be
 * a reference type.
 */
using TelreRex.Integrations.PercoWeb.Reporters;

namespace TelreRex.Integrations.PercoWeb.Interfaces;

public interface IReportersFactory
{
    ReporterContext<TReporter> Create<TReporter, TContext>() where TReporter : class;
}
