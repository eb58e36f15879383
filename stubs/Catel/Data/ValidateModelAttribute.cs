// Stands in for Catel's Catel.Data.ValidateModelAttribute: names the validator of a model type.
using System;

namespace Catel.Data;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class ValidateModelAttribute : Attribute
{
    public ValidateModelAttribute(Type validatorType) => ValidatorType = validatorType;

    public Type ValidatorType { get; }
}
