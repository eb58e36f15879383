/*
 * Validates text input as a decimal number for WPF bindings. Non-string values fail with no
 * message, and empty or whitespace text passes. Other text must parse with invariant culture, so
 * "1.5" and "1e3" pass while "1,5" fails with ErrorMessage.
 */
using System.Globalization;
using System.Windows.Controls;

namespace TelreRex.Configurator.ViewModels
{
    public class FloatValidationRule : ValidationRule
    {
        public string ErrorMessage { get; init; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value is not string strValue)
                return new ValidationResult(false, null);

            if (string.IsNullOrWhiteSpace(strValue))
                return ValidationResult.ValidResult;

#pragma warning disable S3220
            if (double.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                return ValidationResult.ValidResult;
#pragma warning restore S3220

            return new ValidationResult(false, this.ErrorMessage);
        }
    }
}
