using Catel.MVVM.Converters;
using System;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    /// Return <see langword="true"/> if <see langword="int"/> value is less than parameter.
    /// Параметр - целочисленное значение
    /// </summary>
    public class BelowThanToBooleanConverter : ValueConverterBase<int>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(int value, Type targetType, object parameter)
        {
            // XAML usually passes ConverterParameter as a string, so both a boxed int and a
            // parsable string are accepted.
            switch (parameter)
            {
                case int p:
                    return value < p;
                case string s when int.TryParse(s, out var p):
                    return value < p;
                default:
                    // A missing or unparsable parameter throws instead of returning a default
                    // comparison result.
                    throw new ArgumentException();
            }
        }
        #endregion
    }
}
