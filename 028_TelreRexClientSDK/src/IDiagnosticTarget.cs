/*
 * Starts watching a diagnostic and returns an IDisposable handle for the watch.
 */
using System;

namespace TelreRex.Client.SDK;

public interface IDiagnosticTarget
{
    IDisposable Watch(IDiagnostic diagnostic);
}
