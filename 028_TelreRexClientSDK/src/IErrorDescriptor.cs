/*
 * Describes an error and binds it to a diagnostic target or a set of diagnosable items, which
 * yields a descriptor with a message.
 */
using System.Collections.Generic;

namespace TelreRex.Client.SDK;

public interface IErrorDescriptor
{
    IErrorDescriptorWithMessage Of(IDiagnosticTarget target);
    IErrorDescriptorWithMessage Of<TDiagnosable>(IEnumerable<TDiagnosable> enumerable) where TDiagnosable: IDiagnosable;
}
