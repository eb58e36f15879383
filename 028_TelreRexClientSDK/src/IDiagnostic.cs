/*
 * An IDiagnosable exposes an IDiagnostic, which lists the current errors and raises ErrorsChanged
 * when they change.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Client.SDK;

public interface IDiagnosable
{
    IDiagnostic Diagnostic { get; }
}

public interface IDiagnostic
{
    event EventHandler<DiagnosticArgs> ErrorsChanged;
    IReadOnlyList<IErrorDescriptor> Errors { get; }
}
