/*
 * Like IReportersFactory, but it is typed by the controller that owns the reporters.
 */
using TelreRex.Integrations.PercoWeb.Reporters;

using Microsoft.AspNetCore.Mvc;

namespace TelreRex.Integrations.PercoWeb.Interfaces;

public interface IWebApiReportersFactory<T> where T : ControllerBase
{
    ReporterContext<TWebApiReporter> Create<TWebApiReporter>() where TWebApiReporter : class;
}
