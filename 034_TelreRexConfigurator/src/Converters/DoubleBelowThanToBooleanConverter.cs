/*
 * Yields true when the double value is below the parameter, accepting the parameter as an int, a
 * double or numeric text.
 */
using Catel.MVVM.Converters;
using System;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    /// Return <see langword="true"/> if <see langword="double"/> value is less than parameter.
    /// Параметр - числовое значение
    /// </summary>
    public class DoubleBelowThanToBooleanConverter : ValueConverterBase<double>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(double value, Type targetType, object parameter)
        {
            switch (parameter)
            {
                case int p:
                    return value < p;
                case double p:
                    return value < p;
                // Text is parsed with the current culture, so the decimal separator depends on the
                // user's settings.
                case string s when double.TryParse(s, out var p):
                    return value < p;
                default:
                    // A null parameter, another type or unparsable text throws instead of
                    // returning false.
                    throw new ArgumentException();
            }
        }
        #endregion
    }
}
