/*
 * Describes an object for diagnostics as a tree of named property values, with optional nested
 * objects and optional named nested collections.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.Core.Diagnostic;

public interface IDiagnosticInfo
{
    string Name { get; }
    IReadOnlyList<(string Name, object? Value)> Properties { get; }
    IReadOnlyList<IDiagnosticInfo>? NestedObjects { get; }
    IReadOnlyList<(string Name, IReadOnlyList<IDiagnosticInfo> Objects)>? NestedCollections { get; }

}
