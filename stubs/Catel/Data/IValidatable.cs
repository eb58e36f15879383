// Stands in for Catel's Catel.Data.IValidatable: an object that validates its fields on request.
using System;

namespace Catel.Data;

public interface IValidatable
{
    event EventHandler<ValidationEventArgs> Validating;

    bool HasErrors { get; }

    void Validate(bool force = false);
}
