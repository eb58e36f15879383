/*
 * Yields true when the double value exceeds a threshold given as text.
 */
using System;
using Catel.MVVM.Converters;

namespace TelreRex.Configurator.Converters
{
    public class IsTrueIfMoreThanParameterConverter : ValueConverterBase<double>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(double value, Type targetType, object parameter)
        {
            // The parameter must be a string parsed with the current culture; a null, non-string
            // or unparsable parameter throws.
            return value > double.Parse((string)parameter);
        }
        #endregion
    }
}
