/*
 * Declares a source that yields diagnostic info entries on request.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.Core.Diagnostic;

public interface IDiagnosticMonitor
{
    IEnumerable<IDiagnosticInfo> GetDiagnostic();
}
