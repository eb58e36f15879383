using Catel.MVVM.Converters;
using System;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    /// Return <see langword="true"/> if <see langword="int"/> value is greater than parameter.
    /// Параметр - целочисленное значение
    /// </summary>
    public class AboveThanToBooleanConverter : ValueConverterBase<int>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(int value, Type targetType, object parameter)
        {
            // Mirrors the below-than converter: an int parameter or an integer string, compared
            // strictly, so equal values give false.
            switch (parameter)
            {
                case int p:
                    return value > p;
                case string s when int.TryParse(s, out var p):
                    return value > p;
                default:
                    // A missing or unparsable parameter throws.
                    throw new ArgumentException();
            }
        }
        #endregion
    }
}
