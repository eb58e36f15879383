// Stands in for Catel's Catel.Data.ValidationResultType.
namespace Catel.Data;

public enum ValidationResultType
{
    Warning,
    Error
}
