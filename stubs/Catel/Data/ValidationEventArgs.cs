// Stands in for Catel's Catel.Data.ValidationEventArgs.
using System;

namespace Catel.Data;

public class ValidationEventArgs : EventArgs
{
    public ValidationEventArgs(IValidationContext validationContext) => ValidationContext = validationContext;

    public IValidationContext ValidationContext { get; }
}
