using Catel.MVVM.Converters;
using System;
using System.Linq;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    /// Return DataGrid row index to display starting from 1
    /// </summary>
    public class IndexToDisplayIndexConverter : ValueConverterBase<int>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(int value, Type targetType, object parameter)
        {
            // Zero-based row index 0 shows as "1".
            return (value + 1).ToString();
        }
        #endregion
    }
}
