/*
 * Creates wrapped reporters for synchronization and for person and car verification, each generic
 * over a context type that the caller chooses.
 */
using TelreRex.Integration.PercoWeb.Interfaces.Reporters;
using TelreRex.Integration.PercoWeb.Reporters;

namespace TelreRex.Integration.PercoWeb.Interfaces;

public interface IReportersFactory
{
    ReportersFactory.Wrapper<ISynchronizeReporter> CreateSynchronizeReporter<TContext>();
    ReportersFactory.Wrapper<IVerifyPersonReporter> CreateVerifyPersonReporter<TContext>();
    ReportersFactory.Wrapper<IVerifyCarReporter> CreateVerifyCarReporter<TContext>();
}
