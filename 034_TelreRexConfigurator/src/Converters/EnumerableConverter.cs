/*
 * Joins the items of any sequence into one comma-separated string for display, and returns an
 * empty string for null.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using Catel.MVVM.Converters;

namespace TelreRex.Configurator.Converters
{ 
    public class EnumerableConverter : ValueConverterBase<IEnumerable>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(IEnumerable value, Type targetType, object parameter)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Each item is appended by its ToString, then the final ", " is trimmed.
            return value.Cast<object>().Aggregate(new StringBuilder(), (sb, item) => sb.Append(item).Append(", ")).ToString().TrimEnd(new[] { ',', ' ' });
        }

        #endregion
    }
}
