using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    /// An input pin's name from the server's pin names by (channel id, pin id), the channel's id
    /// and the pin's id; as <see cref="MacrosIdToNameConverter"/> does for the macros.
    /// </summary>
    public class ChannelPinIdToNameConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var names = values.OfType<IDictionary<(int channelId, int pinId), string>>().FirstOrDefault();
            // The ints in the array are taken in order: the channel's id, then the pin's.
            var ids = values.OfType<int>().ToArray();

            if (ids.Length < 2 || names == null)
                return DependencyProperty.UnsetValue;

            // A pin that the channel does not list, or one without a name, shows as "[pin]".
            return (names.TryGetValue((ids[0], ids[1]), out var name) ? name : null) ?? $"[{ids[1]}]";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return Array.Empty<object>();
        }
    }
}
