// Stand-in for LambdaConverters (not served here): ValidationRule built from a lambda.
using System;
using System.Globalization;
using System.Windows.Controls;

namespace LambdaConverters;

public static class Validator
{
    /// <summary>
    /// A rule that checks values of type <typeparamref name="T"/>; a value of another type is invalid.
    /// </summary>
    public static ValidationRule Create<T>(Func<ValidatorArgs<T>, ValidationResult> validateFunction)
    {
        if (validateFunction == null) throw new ArgumentNullException(nameof(validateFunction));

        return new LambdaValidationRule<T>(validateFunction);
    }

    private sealed class LambdaValidationRule<T>(Func<ValidatorArgs<T>, ValidationResult> validate) : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            => Arguments.TryCast(value, out T typed)
                ? validate(new ValidatorArgs<T>(typed, cultureInfo))
                : new ValidationResult(false, $"The value is not a {typeof(T).Name}.");
    }
}
