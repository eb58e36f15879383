using Catel.MVVM.Converters;
using System;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    /// Return <see langword="true"/> if <see cref="string"/> (or null) is not null or empty
    /// </summary>
    public class NonEmptyStringToBooleanConverter : ValueConverterBase<string>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(string value, Type targetType, object parameter)
        {
            // Whitespace-only strings count as non-empty and give true.
            return !string.IsNullOrEmpty(value);
        }
        #endregion
    }
}
