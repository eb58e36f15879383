/*
 * WPF validation rule that fails for null, empty or whitespace-only values, judged by their
 * ToString text, and gives an empty error message.
 */
using System.Globalization;
using System.Windows.Controls;

namespace TelreRex.Configurator.ValidationRules;

public class NotEmptyValidationRule : ValidationRule
{
    public override ValidationResult Validate(object? value, CultureInfo cultureInfo)
    {
        return string.IsNullOrWhiteSpace((value ?? "").ToString())
               ? new ValidationResult(false, string.Empty)
               : ValidationResult.ValidResult;
    }
}
