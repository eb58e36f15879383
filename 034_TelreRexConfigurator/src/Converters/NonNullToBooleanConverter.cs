/*
 * Yields whether the value is non-null, optionally passing that bool on to a linked converter.
 */
using Catel.MVVM.Converters;
using System;
using System.Windows.Data;
using IValueConverter = System.Windows.Data.IValueConverter;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    ///  Return true if value is not null, else false
    /// </summary>
    public class NonNullToBooleanConverter : ValueConverterBase<object>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(object value, Type targetType, object parameter)
        {
            var isNotNull = value != null;
            // When the base class's Link converter is set, it receives the bool along with the
            // target type, parameter and current culture, and its result is returned.
            return Link == null ? isNotNull : ((IValueConverter)Link).Convert(isNotNull, targetType, parameter, CurrentCulture);
        }
        #endregion
    }
}
