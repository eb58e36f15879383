// Stands in for Catel's Catel.Data.IValidator.
using System.Collections.Generic;

namespace Catel.Data;

public interface IValidator
{
    void ValidateFields(object instance, List<IFieldValidationResult> validationResults);
}
