/*
 * Yields true when the bound text is null or empty, and false otherwise, so it can drive a boolean
 * binding.
 */
using Catel.MVVM.Converters;

using System;

namespace TelreRex.Configurator.Converters
{
    public class TextIsNullOrEmptyConverter : ValueConverterBase<string>
    {
        protected override object Convert(string value, Type targetType, object parameter)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
