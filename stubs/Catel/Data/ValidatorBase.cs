// Stands in for Catel's Catel.Data.ValidatorBase<T>: field rules kept apart from the model, attached by ValidateModelAttribute.
using System.Collections.Generic;

namespace Catel.Data;

public abstract class ValidatorBase<TTargetType> : IValidator
    where TTargetType : class
{
    void IValidator.ValidateFields(object instance, List<IFieldValidationResult> validationResults)
        => ValidateFields((TTargetType)instance, validationResults);

    protected virtual void ValidateFields(TTargetType instance, List<IFieldValidationResult> validationResults)
    {
    }
}
