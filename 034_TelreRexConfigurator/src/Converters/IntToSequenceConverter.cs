/*
 * Produces the integers 0 through value inclusive, so 3 gives 0, 1, 2, 3. A value of -1 gives an
 * empty sequence, and lower values make Enumerable.Range throw.
 */
using Catel.MVVM.Converters;
using System;
using System.Linq;

namespace TelreRex.Configurator.Converters
{
    public class IntToSequenceConverter : ValueConverterBase<int>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(int value, Type targetType, object parameter)
        {
            return Enumerable.Range(0, value + 1);
        }
        #endregion
    }
}
