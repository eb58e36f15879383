// Stands in for Catel's Catel.Data.FieldValidationResult.
namespace Catel.Data;

public class FieldValidationResult : IFieldValidationResult
{
    public FieldValidationResult(string propertyName, ValidationResultType validationResultType, string message)
    {
        PropertyName = propertyName;
        ValidationResultType = validationResultType;
        Message = message;
    }

    public string PropertyName { get; }

    public string Message { get; }

    public ValidationResultType ValidationResultType { get; }

    public static FieldValidationResult CreateError(PropertyData property, string message)
        => new(property.Name, ValidationResultType.Error, message);
}
