/*
 * Two WPF validation rules for port numbers given as text in the range 0 to 65535. The first
 * requires a non-blank string, and the second also accepts null, blank or non-string values.
 */
using TelreRex.Configurator.SDK;
using System.Globalization;
using System.Windows.Controls;

namespace TelreRex.Configurator.ValidationRules;

public class PortValidationRule : ValidationRule
{
    public override ValidationResult Validate(object? value, CultureInfo cultureInfo)
    {
        if(value is not string str)
            return new ValidationResult(false, string.Empty);

        if (string.IsNullOrWhiteSpace(str))
            return new ValidationResult(false, string.Empty);

        // invalid is true when parsing fails, and then true when the number
        // falls outside 0..65535. So "70000" and "abc" fail, and "0" passes.
        bool invalid = !int.TryParse(str, out int val);

        if(!invalid)
            invalid = val is < 0 or > 65535;

        if (invalid)
            return new ValidationResult(false, Localization.InvalidPortValueErrorMessage);

        return ValidationResult.ValidResult;
    }
}

public class PortOrEmptyValidationRule : ValidationRule
{
    public override ValidationResult Validate(object? value, CultureInfo cultureInfo)
    {
        // A non-string value becomes null here and therefore passes as empty.
        string? str = value as string;

        if (string.IsNullOrWhiteSpace(str))
            return ValidationResult.ValidResult;

        // int.TryParse with its default styles allows surrounding whitespace and a leading sign,
        // so " 80 " and "+80" both pass.
        bool invalid = !int.TryParse(str, out int val);

        if (!invalid)
            invalid = val is < 0 or > 65535;

        if (invalid)
            return new ValidationResult(false, Localization.InvalidPortValueErrorMessage);

        return ValidationResult.ValidResult;
    }
}
