/*
 * WPF validation rule that accepts only strings in which every character passes
 * EncodingHelper.IsValid1251Char, so an empty string passes and a non-string fails.
 */
using TelreRex.Configurator.SDK;
using TelreRex.Utils;
using System.Globalization;
using System.Windows.Controls;

namespace TelreRex.Configurator.ValidationRules;

public class Encoding1251ValidationRule : ValidationRule
{
    public override ValidationResult Validate(object? value, CultureInfo cultureInfo)
    {
        if (value is not string str)
            return new ValidationResult(false, Localization.ValueIsNotString);

        foreach (char c in str)
        {
            // Stops at the first unsupported character and puts it into the error message.
            if(!EncodingHelper.IsValid1251Char(c))
            {
                string errorMessage = string.Format(Localization.SymbolIsNotSupported, c);
                return new ValidationResult(false, errorMessage);
            }
        }

        return ValidationResult.ValidResult;
    }
}
