using Catel.MVVM.Converters;
using System;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    /// Return <see langword="true"/> if <see langword="int"/> value is greater than one.
    /// </summary>
    public class IntMoreThanOneToBooleanConverter : ValueConverterBase<int>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(int value, Type targetType, object parameter)
        {
            // Strictly greater, so zero and one both give false; negative counts also give false.
            return value > 1;
        }
        #endregion
    }
}
