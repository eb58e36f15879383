using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    /// A channel's name from the server's channel ids and names, two lists in the same order, and
    /// the channel's id; as <see cref="MacrosIdToNameConverter"/> does for the macros.
    /// </summary>
    public class ChannelIdToNameConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Values are picked by type: the id list, the name list and the first int, the id.
            var ids = values.OfType<IReadOnlyList<int>>().FirstOrDefault();
            var names = values.OfType<IReadOnlyList<string>>().FirstOrDefault();
            var intValues = values.OfType<int>().ToArray();

            if (intValues.Length < 1 || ids == null || names == null)
                return DependencyProperty.UnsetValue;

            // An id that the server does not list, or one without a name, shows as "[id]".
            for (var i = 0; i < ids.Count && i < names.Count; i++)
            {
                if (ids[i] == intValues[0])
                    return names[i] ?? $"[{intValues[0]}]";
            }

            return $"[{intValues[0]}]";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return Array.Empty<object>();
        }
    }
}
