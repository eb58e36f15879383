// Stands in for Catel's Catel.Data.IValidationContext: the results that one validation run collects.
using System.Collections.Generic;

namespace Catel.Data;

public interface IValidationContext
{
    IReadOnlyList<IFieldValidationResult> Results { get; }

    void Add(IFieldValidationResult result);
}
