// Stands in for Catel's Catel.Data.ValidationContext.
using System.Collections.Generic;

namespace Catel.Data;

public class ValidationContext : IValidationContext
{
    private readonly List<IFieldValidationResult> _results = new();

    public IReadOnlyList<IFieldValidationResult> Results => _results;

    public void Add(IFieldValidationResult result) => _results.Add(result);
}
