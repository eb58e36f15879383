/*
 * Bundles a reporter with an errors container and disposes the reporter on disposal.
 */
using TelreRex.Integrations.PercoWeb.Interfaces;

using System;

namespace TelreRex.Integrations.PercoWeb.Reporters;

public sealed record ReporterContext<TReporter>(TReporter Reporter, IErrorsContainer ErrorsContainer) : IDisposable
{
  public void Dispose()
  {
    // Only the reporter is disposed; the errors container is left untouched.
    if (Reporter is IDisposable disposable)
      disposable.Dispose();
  }
}
