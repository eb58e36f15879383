/*
 * Shows an int array as one comma-separated string and parses edited text back into an int array.
 */
using Catel.MVVM.Converters;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace TelreRex.Configurator.Converters
{
    public class ArrayOfIntegerConverter : ValueConverterBase<int[]>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(int[] value, Type targetType, object parameter)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Each element is followed by ", " and the trailing separator is trimmed, so {1, 2, 3}
            // gives "1, 2, 3" and an empty array gives an empty string.
            return value.Cast<object>().Aggregate(new StringBuilder(), (sb, item) => sb.Append(item).Append(", ")).ToString().TrimEnd(new[] { ',', ' ' });
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string valueAsString)
            {
                // Commas, spaces and semicolons all split the text, and empty pieces and tokens
                // that fail int.TryParse are dropped without error, so "1; x, 3" yields {1, 3}.
                return valueAsString.Split(new[] { ',', ' ', ';' })
                                    .Where(item => !string.IsNullOrEmpty(item))
                                    .Select(item => int.TryParse(item, out var result) ? result : default(int?))
                                    .Where(item => item.HasValue)
                                    .Select(item => item!.Value)
                                    .ToArray();
            }

            // Values that are not strings are left to the base class.
            return base.ConvertBack(value, targetType, parameter, culture);
        }
        #endregion
    }
}
