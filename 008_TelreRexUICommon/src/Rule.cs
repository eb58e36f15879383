/*
 * Defines a shared WPF validation rule for text made only of digits.
 */
using System.Linq;
using System.Windows.Controls;
using LambdaConverters;

namespace TelreRex.UICommon;

public static class Rule
{
    #region Values

    /// <summary>
    /// An empty string passes, because All is true for an empty sequence.
    /// </summary>
    public static ValidationRule IsNumericString = Validator.Create<string>(e =>
        e.Value.All(char.IsDigit)
            ? ValidationResult.ValidResult
            : new ValidationResult(false, "Text has non-digit characters!"));

    #endregion
}
