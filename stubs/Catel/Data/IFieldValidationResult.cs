// Stands in for Catel's Catel.Data.IFieldValidationResult: one error or warning on a property.
namespace Catel.Data;

public interface IFieldValidationResult
{
    string PropertyName { get; }

    string Message { get; }

    ValidationResultType ValidationResultType { get; }
}
